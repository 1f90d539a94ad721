using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Threading;
using System.Threading.Tasks;

namespace Zennorio.ArborSonic3D.Utils.IO;

/// <summary>
/// Holds one FileStream open with write access and shared read, so other processes can read the
/// file but cannot open it for writing until this is disposed.
/// </summary>
public class FileLocker : IDisposable
{
	private const FileAccess DefaultFileAccess = FileAccess.ReadWrite;
	/// <summary>
	/// FileShare.Read lets other readers in while this handle keeps the write lock.
	/// </summary>
	private const FileShare DefaultFileShare = FileShare.Read;

	private readonly FileStream fileStream;
	private readonly string filePath;

	/// <summary>
	/// Meant to allow one wrapper at a time; CreateWrapper checks it and OnWrapperDisposed clears
	/// it, but nothing here sets it to true, so a second wrapper is not refused.
	/// </summary>
	private bool isWrapperLive;
	private bool isDisposed;

	#region Exceptions


	public class FileStreamCtorException : Exception
	{
		public FileStreamCtorException(Exception innerException) : base("Failed to create FileStream!", innerException)
		{
		}
		
		/// <summary>
		/// Checks if the cause of a <see cref="FileStreamCtorException"/> within this exception, or else this exception itself, is a filesystem (OS) error.
		/// </summary>
		public static bool IsOSError(Exception exception, out Exception osError)
		{
			osError = null;
			try
			{
				// Looks for a wrapped FileStreamCtorException first, because its inner exception
				// carries the real filesystem cause.
				FileStreamCtorException? fsException = ExceptionHelper.FindFirst<FileStreamCtorException>(exception);
				Exception? innerException = fsException?.InnerException;
				
				if (IsOSErrorExceptionType(innerException))
				{
					osError = innerException;
					return true;
				}
				
				// Falls back to the exception itself when no wrapped cause is an OS error type.
				if (IsOSErrorExceptionType(exception))
				{
					osError = exception;
					return true;
				}
			}
			catch
			{
				// Bury. Can't do anything. We will mis-classify (likely detecting an error as unknown type).
			}
			return false;
		}
		/// <summary>
		/// IOException already covers FileNotFoundException, DirectoryNotFoundException and
		/// PathTooLongException; listing them does not change the result.
		/// </summary>
		private static bool IsOSErrorExceptionType(Exception? ex) => ex is FileNotFoundException or IOException or SecurityException or DirectoryNotFoundException or UnauthorizedAccessException or PathTooLongException;
	}

	/// <summary>
	/// An OS error of a step the caller of <see cref="Lock(string, FileMode, bool, bool, bool, bool, FileShare)"/>
	/// chose to show to the user; <see cref="OsErrorMessage"/> is the OS's own text.
	/// </summary>
	public class UserFacingIOException : FileStreamCtorException
	{
		public UserFacingIOException(Exception osError) : base(osError)
		{
		}

		public string OsErrorMessage => InnerException?.Message;
	}

	#endregion Exceptions

	#region Ctor

	private FileLocker(FileStream streamToLock, string path)
	{
		fileStream = streamToLock ?? throw new ArgumentNullException(nameof(streamToLock));
		// The stored path is the full form, so IsSamePath and FullPath compare absolute paths.
		filePath = Path.GetFullPath(path); // this makes sure the path is clean
	}

	#endregion Ctor

	#region Public static

	/// <exception cref="FileStreamCtorException">If the file could not be opened, the file mode is unknown, or the opened file could not be read.</exception>
	public static FileLocker Lock(string filePath, FileMode mode)
	{
		return Lock(filePath, mode, false, false, false, false, DefaultFileShare);
	}

	/// <summary>
	/// Locks like <see cref="Lock(string, FileMode)"/> with the given sharing. Each flag makes an OS error of one
	/// step reach the caller as <see cref="UserFacingIOException"/>: <paramref name="fileIoE"/> while the file's
	/// existence, attributes and folder are prepared, <paramref name="fileIoRW"/> while the read-write stream is
	/// opened, <paramref name="fileIoR"/> in the read test and <paramref name="fileIoW"/> in a write test
	/// (<see cref="IsFileWritable"/>), which runs only when that flag is set.
	/// </summary>
	public static FileLocker Lock(string filePath, FileMode mode, bool fileIoE, bool fileIoR, bool fileIoRW, bool fileIoW, FileShare fileShare = DefaultFileShare)
	{
		Exception Wrap(Exception ex, bool userFacing) =>
			userFacing && FileStreamCtorException.IsOSError(ex, out Exception osError) ? new UserFacingIOException(osError) : new FileStreamCtorException(ex);

		FileStream fs;
		try
		{
			switch (mode)
			{
				case FileMode.Open:
				case FileMode.Truncate:
				{
					// Only clears read-only when the file exists; a missing file is left for the
					// FileStream constructor to report.
					if (File.Exists(filePath))
					{
						RemoveReadOnlyAttribute(filePath);
					}
					break;
				}
				case FileMode.CreateNew:
				{
					// CreateNew never overwrites, so only the parent directory is created here.
					EnsureDirectoryExists(filePath);
					break;
				}
				case FileMode.Create:
				case FileMode.OpenOrCreate:
				case FileMode.Append:
				{
					// Existing files lose read-only so a ReadWrite open succeeds; missing ones get
					// their directory created first.
					if (File.Exists(filePath))
					{
						RemoveReadOnlyAttribute(filePath);
					}
					else
					{
						EnsureDirectoryExists(filePath);
					}
					break;
				}
				default:
				{
					// Thrown inside the try, so an unknown mode also reaches the caller as
					// FileStreamCtorException.
					throw new ArgumentException($"Unknown file mode: {mode}!");
				}
			}
		}
		catch (Exception prepareException)
		{
			throw Wrap(prepareException, fileIoE);
		}

		try
		{
			// WriteThrough sends writes straight to disk instead of leaving them in the OS cache.
			// Append takes only write access, so it opens as OpenOrCreate and seeks to the end below.
			fs = new FileStream(filePath, mode == FileMode.Append ? FileMode.OpenOrCreate : mode, DefaultFileAccess, fileShare, 4096, FileOptions.WriteThrough);
		}
		catch (Exception createStreamException)
		{
			throw Wrap(createStreamException, fileIoRW);
		}
		
		try
		{
			// Validates that the created stream can actually be read from.
			long length = fs.Length;
			// An empty file has nothing to read, so only non-empty files get the one-byte check.
			if (length > 0)
			{
				int firstByte = fs.ReadByte();
				if (firstByte == -1)
				{
					throw new IOException($"Reading 1 byte from file start results in end of stream, even though file length is {length}!");
				}
				// Puts the position back at the start so callers see the stream unread.
				fs.Position = 0;
			}
			if (mode == FileMode.Append)
			{
				fs.Seek(0, SeekOrigin.End);
			}
		}
		catch (Exception readTestException)
		{
			Log.FLog.Error("Read test failed for successfully locking file!", readTestException);
			try
			{
				// The stream must be closed here, or the lock would stay held with no FileLocker
				// left to release it.
				fs.Dispose();
			}
			catch (Exception fsDisposeException)
			{
				Log.FLog.Error("Failed to close locked file after read test failure!", fsDisposeException);
			}
			throw Wrap(readTestException, fileIoR);
		}

		var locker = new FileLocker(fs, filePath);
		if (fileIoW && !locker.IsFileWritable(out Exception writeTestException))
		{
			locker.Dispose(false);
			throw Wrap(writeTestException, true);
		}
		return locker;
	}
	
	private static void EnsureDirectoryExists(string filePath)
	{
		string fullPath = Path.GetFullPath(filePath);
		string dir = Path.GetDirectoryName(fullPath);
		// CreateDirectory does nothing when the directory already exists.
		Directory.CreateDirectory(dir);
	}

	private static void RemoveReadOnlyAttribute(string filePath)
	{
		FileAttributes attrs = File.GetAttributes(filePath);
		if ((attrs & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
		{
			// Clears only the ReadOnly flag and keeps every other attribute.
			attrs &= ~FileAttributes.ReadOnly;
			File.SetAttributes(filePath, attrs);
		}
	}

	/// <summary>
	/// Tries to get lock a file. Returns NULL is failed for any reasons.
	/// </summary>
	public static FileLocker TryLock(string filePath, FileMode mode)
	{
		try
		{
			// Any failure, including an unknown mode, gives null instead of an exception.
			return Lock(filePath, mode);
		}
		catch
		{
			return null;
		}
	}

	/// <summary>
	/// Locks a new, uniquely named file in the temporary folder.
	/// </summary>
	public static FileLocker LockTemporaryFile()
	{
		string dirForTmp = Path.GetTempPath();
		// Format "N" gives 32 hex digits with no hyphens, so the name is unique and CreateNew does
		// not collide.
		string guid = Guid.NewGuid().ToString("N") + ".tmp";
		string tempFilePath = Path.Combine(dirForTmp, guid);
		return Lock(tempFilePath, FileMode.CreateNew);
	}

	#endregion Public static
	
	#region Disposable

	public void Dispose()
	{
		if (isDisposed)
		{
			return;
		}
		// The flag is set only after Dispose succeeds, so a throwing Dispose can be tried again.
		fileStream.Dispose();
		isDisposed = true;
	}

	public void Dispose(bool throwException)
	{
		try
		{
			Dispose();
		}
		catch
		{
			if (throwException)
			{
				throw;
			}
		}
	}

	private void ThrowIfDisposed()
	{
		if (isDisposed)
		{
			throw new ObjectDisposedException(null);
		}
	}
	
	#endregion Disposble

	/// <exception cref="InvalidOperationException">There is already a wrapper around the underlying file stream.</exception>
	private EchoStream CreateWrapper(bool readOnly)
	{
		if (isWrapperLive)
		{
			throw new InvalidOperationException("The underlying stream is already open in a wrapper! Dispose that wrapper first, before creating a new one!");
		}
		return new EchoStream(fileStream, readOnly, this);
	}

	private void OnWrapperDisposed(EchoStream wrapper)
	{
		if (isDisposed)
		{
			return;
		}
		// Read-only wrappers wrote nothing, so only writable ones force a flush to disk.
		if (!wrapper.IsReadOnly)
		{
			// Flush(true) also flushes the OS buffers, not only the FileStream's own buffer.
			fileStream.Flush(true);
		}
		isWrapperLive = false;
	}

	public string FullPath
	{
		get
		{
			ThrowIfDisposed();
			return filePath;
		}
	}

	/// <exception cref="ArgumentException"><paramref name="startPos"/> is unknown.</exception>
	public Stream SimulateOpen(bool readOnly, SeekOrigin startPos = SeekOrigin.Begin)
	{
		ThrowIfDisposed();
		EchoStream wrapper = CreateWrapper(readOnly);

		switch (startPos)
		{
			case SeekOrigin.Begin:
				wrapper.Position = 0;
				break;
			case SeekOrigin.End:
				wrapper.Position = wrapper.Length;
				break;
			// Keeps whatever position the previous wrapper left on the shared stream.
			case SeekOrigin.Current:
				// no-op, the position stays where it is.
				break;
			default:
				throw new ArgumentException($"Unknown start position! ({startPos})");
		}
		
		return wrapper;
	}

	public Stream SimulateCreate()
	{
		Stream create = SimulateOpen(false, SeekOrigin.Begin);
		// Truncates the locked file in place to act like opening with FileMode.Create.
		create.SetLength(0);
		return create;
	}

	/// <summary>
	/// Determines whether the current file lock stream accepts write calls, by writing one byte at its end and truncating it again.
	/// </summary>
	/// <param name="exception"><c>null</c> if the stream is writable, otherwise the exception that occurred during the check.</param>
	/// <returns><c>TRUE</c> if a simulated (wrapped) write stream accepted a write call; the content is left unchanged.</returns>
	public bool IsFileWritable(out Exception exception)
	{
		try
		{
			exception = null;
			using Stream fileStreamWrapper = SimulateOpen(false, SeekOrigin.End);  // immediately moves the position to the end
			// Appends one zero byte and then truncates it, so a successful check leaves the length
			// as it was.
			fileStreamWrapper.WriteByte(0);
			fileStreamWrapper.SetLength(fileStreamWrapper.Length - 1);
		}
		catch (Exception write)
		{
			exception = write;
			return false;
		}
      
		return true;
	}
	
	/// <summary>
	/// Disposes of the file lock and deletes the locked file.
	/// </summary>
	/// <param name="throwExceptions"><c>FALSE</c> buries exceptions. <c>TRUE</c> re-throws any exceptions.</param>
	/// <exception cref="System.IO.IOException">When file (handle) unlocked but it's being open/hold/read by (possibly) another process, i.e. not unlikely.</exception>
	/// <exception cref="UnauthorizedAccessException">When user does not have rights to write in to the underlying directory for deletion.</exception>
	/// <exception cref="PathTooLongException">Very rare.</exception>
	public void DeleteAndDispose(bool throwExceptions)
	{
		string path;
		try
		{
			// Reading FullPath throws if already disposed, so a second call never deletes a file
			// it no longer locks.
			path = FullPath;
		}
		catch
		{
			if (throwExceptions)
			{
				throw;
			}

			return;
		}
		try
		{
			Dispose();
		}
		catch
		{
			try
			{
				// Tries to delete even when closing failed, then still reports the closing error.
				File.Delete(path);
			}
			catch
			{
				// Bury. Can't do much.
			}
			
			if (throwExceptions)
			{
				throw;
			}

			return;
		}

		try
		{
			File.Delete(path);
		}
		catch
		{
			if (throwExceptions)
			{
				throw;
			}
        }
    }

	public void CopyTo(FileLocker dstFile)
	{
		if (dstFile == null)
		{
			throw new ArgumentNullException(nameof(dstFile));
		}
		// Both wrappers would share the one stream, so emptying the destination would lose the
		// source; a locker already holds its own content.
		if (dstFile == this)
		{
			return;
		}

		using Stream src = SimulateOpen(true);
		using Stream dst = dstFile.SimulateCreate();
		// Both wrappers start at position 0 and the destination is emptied first, so the copy
		// replaces its content.
		src.CopyTo(dst);
	}

	public override string ToString() => FullPath;

	public bool IsEmpty()
	{
		using Stream src = SimulateOpen(true);
		// Opens a wrapper so the disposed and wrapper checks apply before the length is read.
		return src.Length == 0;
	}

	public static bool IsSamePath(string path1, string path2)
	{
		if (string.IsNullOrEmpty(path1))
		{
			// Two null or empty paths count as equal; one null or empty against a real path does
			// not.
			return string.IsNullOrEmpty(path2);
		}

		if (string.IsNullOrEmpty(path2))
		{
			return false;
		}

		string fullPath1 = Path.GetFullPath(path1);
		string fullPath2 = Path.GetFullPath(path2);
		// Case is ignored, as Windows paths are matched without case.
		return string.Equals(fullPath1, fullPath2, StringComparison.OrdinalIgnoreCase);
	}

	public bool PathEquals(string path)
	{
		return IsSamePath(FullPath, path);
	}

	public bool PathEquals(FileLocker lockedFile)
	{
		return IsSamePath(FullPath, lockedFile?.FullPath);
	}

	/// <summary>
	/// Passes calls to the locked FileStream without closing it on dispose, so the lock outlives
	/// each wrapper.
	/// </summary>
	private class EchoStream : Stream
		{
			private readonly Stream stream;

			private FileLocker parent;
			internal bool IsReadOnly { get; }

			internal EchoStream(Stream streamToWrap, bool readOnly, FileLocker parentLocker)
			{
				stream = streamToWrap ?? throw new ArgumentNullException(nameof(stream));
				IsReadOnly = readOnly;
				parent = parentLocker ?? throw new ArgumentNullException(nameof(parent));
			}

			/// <summary>
			/// May flush underlying stream to disk; won't dispose of the underlying stream.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				base.Dispose(disposing);

				// Exchange makes only the first Dispose notify the owner; a null parent marks this
				// wrapper disposed.
				FileLocker lockOwner = Interlocked.Exchange(ref parent, null);  // make sure attempted usage after dispose never occurs
				lockOwner?.OnWrapperDisposed(this);
			}

			private bool IsDisposed => Interlocked.CompareExchange(ref parent, null, null) == null;

			private void ThrowIfDisposed()
			{
				if (IsDisposed)
				{
					throw new ObjectDisposedException(null);
				}
			}

			private void ThrowIfReadOnly()
			{
				if (IsReadOnly)
				{
					throw new InvalidOperationException("Write operations invalid for read-only stream!");
				}
			}

			public override bool CanRead
			{
				get
				{
					ThrowIfDisposed();
					return stream.CanRead;
				}
			}

			public override bool CanWrite
			{
				get
				{
					ThrowIfDisposed();
					return stream.CanWrite && !IsReadOnly;
				}
			}

			public override bool CanSeek
			{
				get
				{
					ThrowIfDisposed();
					return stream.CanSeek;
				}
			}

			public override bool CanTimeout => false;

			public override long Length
			{
				get
				{
					ThrowIfDisposed();
					return stream.Length;
				}
			}

			public override long Position
			{
				get
				{
					ThrowIfDisposed();
					return stream.Position;
				}
				set
				{
					ThrowIfDisposed();
					stream.Position = value;
				}
			}

			public override long Seek(long offset, SeekOrigin origin)
			{
				ThrowIfDisposed();
				return stream.Seek(offset, origin);
			}

			public override void SetLength(long value)
			{
				ThrowIfDisposed();
				ThrowIfReadOnly();
				stream.SetLength(value);
			}

			public override int ReadByte()
			{
				ThrowIfDisposed();
				return stream.ReadByte();
			}

			public override int Read(byte[] buffer, int offset, int count)
			{
				ThrowIfDisposed();
				return stream.Read(buffer, offset, count);
			}

			public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
			{
				ThrowIfDisposed();
				return stream.ReadAsync(buffer, offset, count, cancellationToken);
			}

			public override void WriteByte(byte value)
			{
				ThrowIfDisposed();
				ThrowIfReadOnly();
				stream.WriteByte(value);
			}

			public override void Write(byte[] buffer, int offset, int count)
			{
				ThrowIfDisposed();
				ThrowIfReadOnly();
				stream.Write(buffer, offset, count);
			}

			public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
			{
				ThrowIfDisposed();
				ThrowIfReadOnly();
				return stream.WriteAsync(buffer, offset, count, cancellationToken);
			}

			public override void Flush()
			{
				ThrowIfDisposed();
				// Flush counts as a write, so a read-only wrapper throws here.
				ThrowIfReadOnly();
				stream.Flush();
			}

			public override Task FlushAsync(CancellationToken cancellationToken)
			{
				ThrowIfDisposed();
				ThrowIfReadOnly();
				return stream.FlushAsync(cancellationToken);
			}

			public override Task CopyToAsync(Stream destination, int bufferSize, CancellationToken cancellationToken)
			{
				ThrowIfDisposed();
				return stream.CopyToAsync(destination, bufferSize, cancellationToken);
			}
		}
	}
