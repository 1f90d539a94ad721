/*
 * Keeps an in-memory list of MD5 hashes of file contents, so callers can ask whether a file on
 * disk holds content seen before. Hashes arrive as text, read line by line by LoadFrom, or are
 * computed from a path through CreateHashFromFilePath. Every comparison goes through HashEquals,
 * which ignores surrounding whitespace and letter case. SaveTo writes the list back as one
 * lowercase hash per line, the format LoadFrom reads.
 */
namespace Zennorio;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;


class KnownFilesList {
	readonly List<string> knownHashes = new();

	static bool HashEquals(string? h1, string? h2) => string.Equals(h1?.Trim(), h2?.Trim(), StringComparison.OrdinalIgnoreCase);
	static string? CalculateMD5(string filePath) {
		using var md5 = MD5.Create();
		using var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
		var hash = md5.ComputeHash(stream);
		// BitConverter yields dash-separated byte pairs such as "0A-FF"; dropping the dashes and
		// lowercasing turns the 16-byte digest into a 32-character hex string.
		return BitConverter.ToString(hash).Replace("-", string.Empty)
			.ToLowerInvariant();
	}

	public static string? CreateHashFromFilePath(string filePath) {
		if (!File.Exists(filePath)) {
			return null;
		}

		return CalculateMD5(filePath);
	}

	public bool IsKnownHash(string? hash) =>
		knownHashes.Any(kh => HashEquals(kh, hash));

	/// <summary>
	/// A missing file yields a null hash, which never equals a stored entry, so such a path is
	/// always reported as unknown.
	/// </summary>
	public bool IsKnownFilePath(string filePath) {
		var hash = CreateHashFromFilePath(filePath);
		return IsKnownHash(hash);
	}

	public bool AddIfUnknownHash(string? hash) {
		if (string.IsNullOrWhiteSpace(hash)) {
			return false;
		}

		if (IsKnownHash(hash)) {
			return false;
		}

		// Null, blank and duplicate hashes are turned away above, so the list holds each trimmed
		// hash once.
		knownHashes.Add(hash.Trim());
		return true;
	}

	public bool AddIfUnknownFilePath(string filePath) {
		var hash = CreateHashFromFilePath(filePath);
		return AddIfUnknownHash(hash);
	}

	public void Clear() => knownHashes.Clear();

	public void SaveTo(string filePath) {
		using var w = new StreamWriter(filePath);
		foreach (var hash in knownHashes) {
			w.WriteLine(hash.ToLowerInvariant());
		}
	}
	public static KnownFilesList LoadFrom(string filePath) {
		KnownFilesList result = new();

		if (File.Exists(filePath)) {
			using var r = new StreamReader(filePath);
			while (r.ReadLine() is { } line) {
				result.AddIfUnknownHash(line);
			}
		}

		return result;
	}
}
