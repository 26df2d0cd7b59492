/*
 * The members take the values 0 to 3 in declared order.
 */
namespace AlriRa.Student.Models.Lessoning {
    /// <summary>
    /// 举手与连麦的提示。
    /// </summary>
    public enum OperateType {
        LauchHand,
        HandSuccess,
        CancelHand,
        StartCall,
    }
}
