/*
 * Holds a fixed email report: a non-blank subject and body, a creation time in UTC, and a
 * read-only list of attachments. Each attachment is a file path and a content type, and both must
 * be non-blank.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Mechanical.Collections;
using Mechanical.Conditions;

namespace Zennorio.Common.ErrorReport
{
	public class SimpleEmailMessage
	{
		#region Types 

		public struct FileInfo
		{
			public FileInfo(string hostFilePath, string contentType)
			{
				// IsNullOrWhiteSpace means null, empty and whitespace-only values all throw
				// ArgumentException, with the value quoted in the message.
				if (string.IsNullOrWhiteSpace(hostFilePath))
					throw new ArgumentException("Invalid file path: \"" + hostFilePath + "\"!");
				if (string.IsNullOrWhiteSpace(contentType))
					throw new ArgumentException("Invalid content type: \"" + contentType + "\"!");

				HostFilePath = hostFilePath;
				ContentType = contentType;
			}

			public string HostFilePath { get; }
			public string ContentType { get; }
		}

		#endregion // :: Types

		#region Fields

		private readonly string subject;
		private readonly string message;
		private readonly DateTime creationDate;
		private readonly Mechanical.Collections.ReadOnlyList.Base<FileInfo> readOnlyAttachments;

		#endregion // :: Fields

		#region Constructors


		public SimpleEmailMessage(string subject, string message, IEnumerable<FileInfo> attachments = null, DateTime? creationDate = null)
		{
			Ensure.That(subject).NotNullOrWhiteSpace();
			Ensure.That(message).NotNullOrWhiteSpace();

			this.subject = subject;
			this.message = message;
			// ToArray copies the caller's sequence, so later changes to it do not reach this
			// message, and a null sequence becomes an empty list.
			readOnlyAttachments = new Mechanical.Collections.ReadOnlyList.Wrapper<FileInfo>(attachments?.ToArray() ?? new FileInfo[0]);

			// Without a date the current UTC time is used. A given date must be of Local or Utc
			// kind, and a Local date is converted, so CreationDate always ends up in UTC.
			if (!creationDate.HasValue)
			{
				this.creationDate = DateTime.UtcNow;
			}
			else
			{
				if (creationDate.Value.Kind == DateTimeKind.Unspecified) throw new ArgumentException("Invalid DateTimeKind!").Store(nameof(creationDate), creationDate);
				this.creationDate = creationDate.Value.ToUniversalTime();
			}
		}

		#endregion // :: Constructors

		#region Properties

		public DateTime CreationDate
		{
			get { return creationDate; }
		}

		public string Subject
		{
			get { return subject; }
		}

		public string Message
		{
			get { return message; }
		}

		public Mechanical.Collections.ReadOnlyList.Base<FileInfo> Attachments
		{
			get { return readOnlyAttachments; }
		}

		#endregion // :: Properties

		public Task SendEmailAsync(string to)
		{
			throw new NotSupportedException();
		}
	}
}
