using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Content for the tests: protobuf bytes written by hand in the wire format that SVProtoSerializer2
	// reads, loaded the way the game loads downloaded content (GameProtoDatabase from
	// SVAssetManager.DownloadedProtoDBPaths).
	static class TestContent
	{
		static readonly string folder = Path.Combine(Path.GetTempPath(), "GameTests-" + Guid.NewGuid().ToString("N"));

		// PlayerPrefs and saved files of the tests live in a folder of their own.
		[ModuleInitializer]
		internal static void UseOwnDataFolder()
		{
			// a job test's world (GameWorld) has its own folder
			if (System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(TestContent).Assembly) != System.Runtime.Loader.AssemblyLoadContext.Default) return;
			Directory.CreateDirectory(folder);
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
			string cached = Application.persistentDataPath;
		}

		public static byte[] Varint(ulong value)
		{
			List<byte> bytes = new List<byte>();
			do
			{
				byte b = (byte)(value & 0x7F);
				value >>= 7;
				bytes.Add(value != 0 ? (byte)(b | 0x80) : b);
			} while (value != 0);
			return bytes.ToArray();
		}

		public static byte[] Msg(params byte[][] fields)
		{
			List<byte> bytes = new List<byte>();
			foreach (byte[] field in fields)
			{
				bytes.AddRange(field);
			}
			return bytes.ToArray();
		}

		public static byte[] Int(int field, long value)
		{
			return Msg(Varint((ulong)(field << 3)), Varint((ulong)value));
		}

		public static byte[] Len(int field, byte[] body)
		{
			return Msg(Varint((ulong)(field << 3 | 2)), Varint((ulong)body.Length), body);
		}

		public static byte[] Str(int field, string text)
		{
			return Len(field, Encoding.UTF8.GetBytes(text));
		}

		// One entry of ProtoDatabase.datas: the id, and the record under the field number of its kind.
		public static byte[] Record(string id, int kind, params byte[][] fields)
		{
			return Len(1, Msg(Str(1, id), Len(2, Len(kind, Msg(fields)))));
		}

		public static byte[] Setting(string id, string value)
		{
			return Record(id, 113, Str(2, value));
		}

		public static byte[] Expression(int field, params string[] tokens)
		{
			return Len(field, Msg(Array.ConvertAll(tokens, t => Str(1, t))));
		}

		public static ProtoDatabase Read(byte[] file)
		{
			return (ProtoDatabase)new SVProtoSerializer2().Deserialize(new MemoryStream(file), null, typeof(ProtoDatabase));
		}

		// Loads the files as downloaded content, in order; destroy the object it returns when done.
		public static GameObject LoadDatabase(params byte[][] files)
		{
			SVAssetManager.DownloadedProtoDBPaths.Clear();
			foreach (byte[] file in files)
			{
				string path = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".bytes");
				File.WriteAllBytes(path, file);
				SVAssetManager.DownloadedProtoDBPaths.Add(path);
			}
			GameObject go = new GameObject("ProtoDatabase");
			go.AddComponent<GameProtoDatabase>();
			SVAssetManager.DownloadedProtoDBPaths.Clear();
			return go;
		}

		// Runs frames until the startup sequence reports Finished, then removes its manager.
		public static void RunStartup()
		{
			for (int frame = 0; frame < 200 && !SVStartupManager.Finished; frame++)
			{
				HostLoop.RunFrame();
			}
			Assert.True(SVStartupManager.Finished);
			UnityEngine.Object.DestroyImmediate(UnityEngine.Object.FindObjectOfType<SVStartupManager>().gameObject);
		}
	}
}
