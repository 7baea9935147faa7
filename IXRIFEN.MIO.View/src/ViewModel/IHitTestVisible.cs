namespace IXRIFEN.MIO.View.ViewModel
{
    /// <summary>
    /// A tab's view model whose content can be made to ignore the mouse.
    /// </summary>
    public interface IHitTestVisible
    {
        bool IsHitTestVisible { get; set; }
    }
}
