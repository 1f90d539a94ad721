namespace Zennorio.ErrorReport {
	/// <summary>
	/// How far an upload has got.
	/// </summary>
	public readonly struct UploadProgressInfo {
		public UploadProgressInfo(long bytesSent, long totalBytes) {
			BytesSent = bytesSent;
			TotalBytes = totalBytes;
		}

		public long BytesSent { get; }
		public long TotalBytes { get; }

		/// <summary>0..100; 0 while the size is unknown.</summary>
		public int Percent => TotalBytes <= 0 ? 0 : (int)(100 * BytesSent / TotalBytes);
	}
}
