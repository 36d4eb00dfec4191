/// <summary>
/// The dialog button that closed the dialog.
/// </summary>
public enum DIALOG_BUTTON
{
	NONE,
	OK,
	YES,
	NO,
}

public delegate void OnPressedOK();

public delegate void OnPressedYesNo(DIALOG_BUTTON button);
