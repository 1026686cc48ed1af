namespace LogTool
{
	using System.IO;
	using Newtonsoft.Json;

	internal class JsonHelper
	{
		/// <summary>
		/// 保存为Json格式
		/// </summary>
		/// <param name="path">路径</param>
		/// <param name="config">保存的对象</param>
		/// <typeparam name="T"></typeparam>
		internal static void Serialize<T>(string path, T config)
		{
			var configText = JsonConvert.SerializeObject(config, Formatting.Indented);
			// Overwrites any existing file at path.
			File.WriteAllText(path, configText);
		}

		/// <summary>
		/// 反序列化
		/// </summary>
		/// <param name="path"></param>
		/// <typeparam name="T">想得到的类型</typeparam>
		/// <returns></returns>
		internal static T Deserialize<T>(string path)
		{
			// A missing file returns default(T), which is null for reference types, instead of
			// throwing.
			if (!File.Exists(path)) return default(T);
			var config = File.ReadAllText(path);
			var result = JsonConvert.DeserializeObject<T>(config);
			return result;
		}
	}
}
