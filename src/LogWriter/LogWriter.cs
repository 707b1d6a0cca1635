using System;
using System.IO;

namespace EVRIVIK.StdLib.LogWriter 
{
	public sealed class LogWriter 
	{
		/// <summary>
		/// Class variables
		/// </summary>
		private static object m_ThreadLock = new object();
		private static string m_Root = @"C:\server\";

		/// <summary>
		/// Locals
		/// </summary>
		private static void VerifyDirectory()
		{
			// Verify the directory structure is in place
			if ( !Directory.Exists(m_Root) )
				Directory.CreateDirectory(m_Root);

		}

		public static void WriteEntry(string entry)
		{
			string		message;
			TextWriter	writer;

			// One static lock serializes all callers, so entries never interleave and the file is
			// opened by one call at a time.
			lock(m_ThreadLock)
			{
				//************
				// Do some work (critical section)
				//************
				
				// Verify that all is well
				VerifyDirectory();

				// Format our message
				message = String.Format( "[{0}] {1}", DateTime.Now.ToString(), entry );
			
				// Get a writer and write to log file
				writer = File.AppendText( m_Root + DateTime.Today.ToString("yyyy.MM.dd") + ".log" );
				try
				{
					writer.WriteLine(message);
				}
				finally
				{
					// Closing per entry flushes it and frees the file.
					writer.Close();
				}

				// Write to Console
				Console.WriteLine(message);

			}

		}


	}
}
