// Stand-in for the Facebook SDK: keeps the link and description the game sets and prints a post.
using System;

public static class Facebook
{
	public static string Description { get; set; }
	public static string LinkName { get; set; }
	public static string LinkURL { get; set; }

	public static void Post()
	{
		Console.WriteLine("Facebook: " + LinkName + " | " + LinkURL + " | " + Description);
	}
}
