/*
 * Pairs a local stream with a publisher-side file id built from the name and the close-stream
 * flag.
 */
using System;
using System.IO;

namespace Marea.FileProtocol {
	internal class LocalFileProducer : FileProducer {
		public Stream file;
		public FileId fileId;

		public LocalFileProducer(Stream f, string name, bool closeStream) {
			file = f;
			fileId = new FileIdPublisher_(name, closeStream);
		}

		/// <summary>
		/// Identity comes from fileId alone: producers with equal ids are equal whatever stream
		/// they hold, and GetHashCode agrees.
		/// </summary>
		public override bool Equals(object obj) {
			if ((obj == null) || (this.GetType() != obj.GetType())) return false;
			if (fileId.Equals(((LocalFileProducer)obj).fileId)) {
				return true;
			}
			else return false;
		}

		public override int GetHashCode() {
			return fileId.GetHashCode();
		}
	}
}
