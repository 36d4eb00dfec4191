/// <summary>
/// A button's path under its menu and the handler its message calls.
/// </summary>
public struct ButtonCallbackInfo
{
	public string Path;
	public string FunctionName;

	public ButtonCallbackInfo(string path, string functionName)
	{
		Path = path;
		FunctionName = functionName;
	}
}
