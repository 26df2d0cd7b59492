/*
 * Abstract operation result with a numeric code and a message, where code 0 means success; the
 * generic subclass adds an optional payload, which defaults when omitted.
 */
namespace AlriRa.QCloud.TIM
{
    public abstract class OperateResult
    {
        public bool IsSuccess => Code == 0;

        public int Code { get; }

        public string Message { get; }

        protected OperateResult(int code, string message)
        {
            Code = code;
            Message = message;
        }

        /// <summary>
        /// These operators let a result stand directly as an if or while condition; null counts as
        /// failure, so a result with code 5 or a null result tests false.
        /// </summary>
        public static bool operator true(OperateResult result) => result != null && result.Code == 0;

        public static bool operator false(OperateResult result) => result == null || result.Code != 0;
    }

    public abstract class OperateResult<T> : OperateResult
    {
        public T Data { get; }

        protected OperateResult(int code, string message, T data = default) : base(code, message)
        {
            Data = data;
        }
    }
}
