using System;
using System.IO;

namespace Marea
{
	/// <summary>
	/// File Description
	/// </summary>
	[Serializable]
	public class FileDescription
	{
		/// <summary>
		/// File name
		/// </summary>
		public string Name;

		/// <summary>
		/// File description
		/// </summary>
		public string Description;

		/// <summary>
		/// IO Stream
		/// </summary>
		private Stream _File;

		/// <summary>
		/// String name of the file
		/// </summary>
		private string _FileName;

		/// <summary>
		/// File Identification
		/// </summary>
		private FileId _FileId;

		/// <summary>
		/// Default constructor
		/// </summary>
		public FileDescription(){}

		/// <summary>
		/// Getter of File
		/// </summary>
		public Stream File {
        		// Only one of File and FileName is set by each constructor; the other stays null,
        		// as does FileId until SetId runs.
        		get { return _File; }
    		}

		/// <summary>
		/// Getter of FileName
		/// </summary>
    		public string FileName {
        		get { return _FileName; }
    		}

		/// <summary>
		/// Getter of FileId
		/// </summary>
		public FileId FileId {
        		get { return _FileId; }
    		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="FileName"></param>
        	public FileDescription(string FileName)
		{	
            		_FileName = FileName;
        	}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="File"></param>
        	public FileDescription(Stream File)
		{
            		_File = File;
        	}

		/// <summary>
		/// Sets ID
		/// </summary>
		/// <param name="id"></param>
        	internal void SetId(FileId id) 
		{
            		// SetId is internal, so only this assembly can attach the id.
            		_FileId = id;
        	}
	}

	/// <summary>
	/// File Identification
	/// </summary>
	public interface FileId {
		// name of the file
		string Name { get; }
		// size of the file (in bytes)
		int Size { get; }
		// total number of packets, and among them, how many were retransmitted
		int Packets { get; }
		/// <summary>
		/// Counts the retransmissions that are included in Packets, not packets sent in addition to
		/// it.
		/// </summary>
		int Retransmissions { get; }
		// clients (includind local client) of the file
		int Clients { get; }
		// number of rounds
		int Rounds { get; }
		// transfers
		int Transfers { get; }
		// number of completed rounds
		int Completed { get; }
		// how long the file was publish
		TimeSpan Time { get; }

		// notification for the publisher, when clients have completed
		event OnFileCompletionHandler OnCompletion;
		// notification for the subscriber, when an update is pending on the file
		event OnFileUpdateAvailableHandler OnUpdateAvailable;
		// notification for the subscriber, when the file transfer is aborted
		event OnFileAbortedHandler OnAborted;
	}

	/// <summary>
	/// File Update Available Handler
	/// </summary>
	/// <param name="file"></param>
	public delegate void OnFileUpdateAvailableHandler(FileId file);

	/// <summary>
	/// File Completion Handler
	/// </summary>
	/// <param name="file"></param>
	public delegate void OnFileCompletionHandler(FileId file);

	/// <summary>
	/// File Aborted Handler
	/// </summary>
	/// <param name="file"></param>
	public delegate void OnFileAbortedHandler(FileId file);
}
