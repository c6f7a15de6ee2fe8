/// <summary>
/// 笔记本: a popup that shows the notebook's page; its close button closes it.
/// </summary>
public class NotebookPopup : BasePopUp
{
}
