namespace Zennorio.Common.ErrorReport {
	using System;
	using System.Linq;
	using System.Threading.Tasks;

	using Mechanical.Collections.ReadOnlyList;
	using Mechanical.Conditions;

	using static Mechanical.Conditions.ConditionsExtensions;

	/// <summary>
	/// A class that encapsulates all information and files needed to be sent by email.
	/// </summary>
	internal class SimpleEmailMessage {
		private readonly string subject;
		private readonly string message;
		private readonly DateTime creationDate;
		private readonly Base<FileInfo> readOnlyAttachments;

		/// <summary>
		/// Initializes a new instance of the <see cref="SimpleEmailMessage"/> class.
		/// </summary>
		/// <param name="subject">The subject of the message.</param>
		/// <param name="message">The body of the message.</param>
		/// <param name="creationDate">The date and time when the message was created (it may be <see langword="null"/>).</param>
		/// <exception cref="ArgumentException">The kind of <paramref name="creationDate"/> is unspecified.</exception>
		public SimpleEmailMessage(string subject, string message, System.Collections.Generic.IEnumerable<FileInfo> attachments = null, DateTime? creationDate = null) {
			// Subject and body must both contain non-whitespace text.
			Ensure.That(subject).NotNullOrWhiteSpace();
			Ensure.That(message).NotNullOrWhiteSpace();

			this.subject = subject;
			this.message = message;

			// Copied into an array, so later changes to the caller's sequence do not show up here.
			// A null sequence gives an empty list.
			var array = attachments?.ToArray() ?? new FileInfo[0];
			readOnlyAttachments = new Mechanical.Collections.ReadOnlyList.Wrapper<FileInfo>(array);

			if (creationDate == null) {
				//If null, take the actual date in UTC.
				this.creationDate = DateTime.UtcNow;
			} else {
				// Unspecified is rejected because ToUniversalTime would treat such a value as
				// local time. Local times are converted: 14:00 Local at UTC+2 is stored as 12:00
				// UTC. Utc values stay unchanged.
				if (creationDate.Value.Kind == DateTimeKind.Unspecified) {
					throw new ArgumentException("Invalid DateTimeKind!").Store(nameof(creationDate), creationDate);
				}

				this.creationDate = creationDate.Value.ToUniversalTime();
			}
		}

		/// <summary>
		/// Gets the date and time when the message was created.
		/// The date and time is in UTC.
		/// </summary>
		/// <value>The creation date.</value>
		public DateTime CreationDate => creationDate;

		/// <summary>
		/// Gets the subject.
		/// </summary>
		/// <value>The subject.</value>
		public string Subject => subject;

		/// <summary>
		/// Gets the message.
		/// </summary>
		/// <value>The message.</value>
		public string Message => message;

		/// <summary>
		/// Gets a list of attachments.
		/// </summary>
		/// <value>The attachments.</value>
		public Base<FileInfo> Attachments => readOnlyAttachments;

		/// <summary>Sends the email asynchronously.</summary>
		/// <param name="to">A <see cref="string"/> containing the destination email address.</param>
		/// <returns>The task.</returns>
		public Task SendEmailAsync(string to) {
			throw new NotSupportedException();
		}

		/// <summary>
		/// The constructor checks do not cover default(FileInfo), whose path and content type are
		/// both null.
		/// </summary>
		public struct FileInfo {
			private readonly string hostFilePath;
			private readonly string contentType;

			/// <summary>
			/// Initializes a new instance of the <see cref="FileInfo"/> struct.
			/// </summary>
			/// <param name="hostFilePath">A <see cref="string"/> containing the file path where the file exists (or will exist) in the host's disk.</param>
			/// <param name="contentType">Type of the content.</param>
			/// <exception cref="ArgumentException">The file path or the content type is null or white space.</exception>
			public FileInfo(string hostFilePath, string contentType) {

				// Null, empty and whitespace-only values are rejected; the bad value is quoted in
				// the message.
				if (string.IsNullOrWhiteSpace(hostFilePath)) {
					throw new ArgumentException("Invalid file path: \"" + hostFilePath + "\"!");
				}
				if (string.IsNullOrWhiteSpace(contentType)) {
					throw new ArgumentException("Invalid content type: \"" + contentType + "\"!");
				}

				this.hostFilePath = hostFilePath;
				this.contentType = contentType;
			}

			#region Properties

			/// <summary>
			/// Gets the host file path.
			/// </summary>
			/// <value>The host file path.</value>
			public string HostFilePath => hostFilePath;

			/// <summary>
			/// Gets the type of the content.
			/// </summary>
			/// <value>The type of the content.</value>
			public string ContentType => contentType;
			#endregion
		}
	}
}
