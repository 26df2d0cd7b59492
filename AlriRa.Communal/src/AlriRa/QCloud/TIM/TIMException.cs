/*
 * An exception that carries a numeric error code. Its message joins the code and the text, so code
 * 10 with "fail" reads "10, fail".
 */
using System;

namespace AlriRa.QCloud.TIM
{
    public sealed class TIMException : Exception
    {
        public int Code { get; }

        public TIMException(int code, string message)
            : base(string.Format("{0}, {1}", code, message)) =>
            Code = code;

    }
}
