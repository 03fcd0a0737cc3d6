// Stand-in for the anti-cheat plug-in's obscured values: an int kept XOR-ed with a key, and
// preferences stored in PlayerPrefs under obscured key names with obscured values.
using System;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public struct ObscuredInt
	{
		readonly int cryptoKey;
		readonly int hiddenValue;

		ObscuredInt (int value)
		{
			cryptoKey = 0x5A3C96E1;
			hiddenValue = value ^ cryptoKey;
		}

		// A default (never set) value has a zero key and is 0.
		int Value { get { return hiddenValue ^ cryptoKey; } }

		public static implicit operator ObscuredInt (int value) { return new ObscuredInt (value); }
		public static implicit operator int (ObscuredInt value) { return value.Value; }
		public static ObscuredInt operator ++ (ObscuredInt value) { return new ObscuredInt (value.Value + 1); }
		public override string ToString () { return Value.ToString (); }
	}

	public static class ObscuredPrefs
	{
		const byte keyMask = 0x2F;

		static byte[] Mask (byte[] bytes)
		{
			for (int i = 0; i < bytes.Length; i++) bytes[i] ^= keyMask;
			return bytes;
		}

		static string Obscure (string text) { return Convert.ToBase64String (Mask (Encoding.UTF8.GetBytes (text))); }
		static string Reveal (string text) { return Encoding.UTF8.GetString (Mask (Convert.FromBase64String (text))); }

		public static bool HasKey (string key) { return PlayerPrefs.HasKey (Obscure (key)); }
		public static void SetInt (string key, int value) { PlayerPrefs.SetString (Obscure (key), Obscure (value.ToString ())); }

		public static int GetInt (string key, int defaultValue = 0)
		{
			return HasKey (key) ? int.Parse (Reveal (PlayerPrefs.GetString (Obscure (key)))) : defaultValue;
		}
	}
}
