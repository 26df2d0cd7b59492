namespace AlriRa.Windows.Sketchpad.Gadgets;

/// <summary>
/// 部件在 <see cref="Primitives.SketchpadGadgetPanel"/> 中的排列方式。
/// </summary>
public enum Arrange
{
    /// <summary>
    /// 同类部件从左到右依次排开。
    /// </summary>
    Horizontal,

    /// <summary>
    /// 同类部件从上到下依次排开。
    /// </summary>
    Vertical,
}
