/*
 * Hashes the UTF-8 bytes of a string with a chosen HashAlgorithm type and returns the digest as
 * uppercase hex.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace App.Platform.Utils
{
	public class CryptoHelper
	{
		public static string GetHash<THaType>(string input) where THaType : HashAlgorithm
		{
			var inputBytes = Encoding.UTF8.GetBytes(input);

			// Reflection finds the type's public static parameterless Create method; if there is
			// none, the hasher is null.
			var hasher =
				typeof(THaType).GetMethod("Create", new Type[] { })?.Invoke(null, null) as THaType;
			var hashedBytes = hasher?.ComputeHash(inputBytes);

			return ConvertBytesToString(hashedBytes);
		}
        
		private static string ConvertBytesToString(IEnumerable<byte> bytes)
		{
			var result = new StringBuilder();

			foreach (var b in bytes)
				result.Append(b.ToString("X2"));

			return result.ToString();
		}
	}
}
