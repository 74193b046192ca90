using System;
using System.IO;

namespace FlightPlan.Optimizer
{
	public class Utils
	{
		/// <summary>
		/// Remove invalid characters from a proposed file name.
		/// </summary>
		public static string RemoveInvalidCharsFromFileName(string fileName)
		{
			// Every character the current platform rejects in a file name becomes an underscore,
			// so the result differs from the input and two inputs can map to the same name.
			char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
			foreach (char c in invalidFileNameChars)
			{
				// The Contains test only skips the Replace when the character is absent; the
				// result is the same without it.
				if (fileName.Contains(new string(c, 1)))
				{
					fileName = fileName.Replace(c, '_');
				}
			}
			return fileName;
		}

		/// <summary>
		/// Create an unique file name by using the date and time to discriminate the files:
		/// example 
		/// Path: D:\Temp\
		/// fileName: myFile
		/// fileExtension: .txt
		/// result: D:\Temp\myFile_20110120_172532123.txt
		/// </summary>
		/// <param name="directoryPath">Path to the directory </param>
		public static string CreateUniqueDateTimeFileName (string directoryPath, string fileName, string fileExtension)
		{
			DateTime now = DateTime.Now;
			// The stamp is yyyyMMdd_HHmmssfff from local time, so two calls within the same
			// millisecond give the same name and nothing checks the disk.
			fileName += "_";
			fileName += now.Year.ToString();
			fileName += now.Month.ToString("00");
			fileName += now.Day.ToString("00") + "_";
			fileName += now.Hour.ToString("00");
			fileName += now.Minute.ToString("00");
			fileName += now.Second.ToString("00");
			fileName += now.Millisecond.ToString("000") + fileExtension;
			return Path.Combine(directoryPath, fileName);
		}

		/// <summary>
		/// The path is split into directory, bare name and extension, and the extension keeps its
		/// leading dot, so "D:\Temp\a.txt" becomes "D:\Temp\a_&lt;stamp&gt;.txt".
		/// </summary>
		public static string CreateUniqueDateTimeFileName(string fullPath)
		{
			string fileName = Path.GetFileNameWithoutExtension (fullPath);
			string directoryPath = Path.GetDirectoryName (fullPath);
			string fileExtension = Path.GetExtension (fullPath);
			return CreateUniqueDateTimeFileName(directoryPath, fileName, fileExtension);
		}

		/// <summary>
		/// Create an unique file name by completing the proposed file name with an increment.
		/// Example:
		/// Path: D:\Temp\
		/// fileName: myFile
		/// fileExtension: .txt
		/// result: D:\Temp\myFile_001.txt
		/// </summary>
		/// <param name="digits">Number of digits of the increment, in [1-9].</param>
		public static string CreateUniqueFileName(string directoryPath, string fileName, string fileExtension, uint digits)
		{
			// digits is unsigned, so only zero and values above 9 are rejected here.
			if (digits <= 0 || digits > 9) 
				throw new ArgumentException("digits must be between [1-9]", "digits");
				
			int increment = -1;
			string incrementFormat = "";
			// increment is 10 to the power of digits, the first id that no longer fits the format;
			// for 3 digits that is 1000 with ids 000 to 999.
			switch (digits)
			{
			case 1:
				increment = 10;
				incrementFormat = "0";
				break;
			case 2:
				increment = 100;
				incrementFormat = "00";
				break;
			case 3:
				increment = 1000;
				incrementFormat = "000";
				break;
			case 4:
				increment = 10000;
				incrementFormat = "0000";
				break;
			case 5:
				increment = 100000;
				incrementFormat = "00000";
				break;
			case 6:
				increment = 1000000;
				incrementFormat = "000000";
				break;
			case 7:
				increment = 10000000;
				incrementFormat = "0000000";
				break;
			case 8:
				increment = 100000000;
				incrementFormat = "00000000";
				break;
			case 9:
				increment = 1000000000;
				incrementFormat = "000000000";
				break;
			}

			int id = 0;
			string result = "";
			// Candidates are tried from id 0 upward until one does not exist; the pre-increment
			// stops the loop once id reaches the limit.
			do 
			{
				result = Path.Combine(directoryPath, fileName + "_" + id.ToString(incrementFormat) + fileExtension);
				if (File.Exists(result) && (++id) < increment) continue;
				break;
			} while (true);
			
			// id equals increment only when every candidate already existed, e.g. all 1000 names
			// with 3 digits.
			if (id == increment) 
				throw new Exception("Can't produce an unique file name in the specified directory with the specified digits.");

			return result;
		}

		/// <summary>
		/// Five digits allow up to 100000 candidates, 00000 to 99999.
		/// </summary>
		public static string CreateUniqueFileName(string directoryPath, string fileName, string fileExtension)
		{
			return CreateUniqueFileName(directoryPath, fileName, fileExtension, 5);
		}

		public static string CreateUniqueFileName(string fullPath)
		{
			string fileName = Path.GetFileNameWithoutExtension (fullPath);
			string directoryPath = Path.GetDirectoryName (fullPath);
			string fileExtension = Path.GetExtension (fullPath);
			return CreateUniqueFileName(directoryPath, fileName, fileExtension);
		}
	}
}
