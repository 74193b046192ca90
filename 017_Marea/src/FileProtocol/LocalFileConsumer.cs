/*
 * Pairs a local stream with a consumer-side file id built from the name and the close-stream flag.
 */
using System;
using System.IO;

namespace Marea.FileProtocol {

	internal class LocalFileConsumer : FileConsumer {

		public Stream file;
		public FileId fileId;

		public LocalFileConsumer(Stream f, string name, bool closeStream) {
			file = f;
			fileId = new FileIdConsumer_(name, closeStream);
		}

		/// <summary>
		/// Identity comes from fileId alone: consumers with equal ids are equal whatever stream
		/// they hold, and GetHashCode agrees.
		/// </summary>
		public override bool Equals(object obj) {
			if ((obj == null) || (this.GetType() != obj.GetType())) return false;
			if (fileId.Equals(((LocalFileConsumer)obj).fileId)) {
				return true;
			}
			else return false;
		}

		public override int GetHashCode() {
			return fileId.GetHashCode();
		}

	}
}
