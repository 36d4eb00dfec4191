using System.Text.Json;

/// <summary>
/// Models to JSON and back, by their public fields.
/// </summary>
public static class JSONSerializer
{
	private static readonly JsonSerializerOptions OPTIONS = new JsonSerializerOptions { IncludeFields = true };

	public static string Serialize<T>(T obj)
	{
		return JsonSerializer.Serialize(obj, OPTIONS);
	}

	public static T Deserialize<T>(string json)
	{
		return JsonSerializer.Deserialize<T>(json, OPTIONS);
	}
}
