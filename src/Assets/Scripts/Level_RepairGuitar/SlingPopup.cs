/// <summary>
/// 修绑带: played as WirePopup is: drag each piece of the strap onto its place on the guitar; when all are in place the popup closes
/// and the guitar's sling is repaired.
/// </summary>
public class SlingPopup : WirePopup
{
	/// <summary>
	/// This popup plays exactly like WirePopup. Only the completion callback differs.
	/// </summary>
	protected override void OnStart ()
	{
		// Must run first: the base OnStart looks up TopPartPoints, which the drop counting relies
		// on.
		base.OnStart ();
		// OnClose calls this only after every part has been placed, so closing early does not
		// repair the sling.
		SetCompleteCallBack (RepairGuitarPageManager.Instance.viewController.Tool2Complete);
	}
}
