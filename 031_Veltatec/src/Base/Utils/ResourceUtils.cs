/*
 * Extracts resources embedded in an assembly as raw streams, as files written into a folder, as
 * plain text, or as a SQL script split into batches at GO lines. The file-writing path takes every
 * resource whose name contains a given text and builds a file name from the last two dot-separated
 * parts of that name. It writes the file only if the file is absent, or after deleting it when
 * overwrite is set. The returned path list can be passed to the delete methods to remove those
 * files again. Overloads without an assembly use the executing assembly, which is the assembly
 * holding this class.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Veltatec.Base.Utils
{
	public static class ResourceUtils
	{
		public static Stream GetResourceStream(Assembly assembly, string resourceName)
		{
			return assembly.GetManifestResourceStream(resourceName);
		}

		/// <summary>
		/// Uses the assembly that holds this class, not the caller's, so a resource embedded in
		/// another assembly is not found here and the result is null.
		/// </summary>
		public static Stream GetResourceStream(string resourceName)
		{
			Assembly assembly = Assembly.GetExecutingAssembly();

			return assembly.GetManifestResourceStream(resourceName);
		}

		public static IList<string> LoadAndSaveFilesFromResource(string resourceNamePrefix, string path, bool sobreescrever)
		{
			return LoadAndSaveFilesFromResource(Assembly.GetExecutingAssembly(), resourceNamePrefix, path, sobreescrever);
		}

		/// <summary>
		/// Existing files are kept as they are, and their paths are still returned.
		/// </summary>
		public static IList<string> LoadAndSaveFilesFromResource(Assembly assembly, string resourceNamePrefix, string path)
		{
			return LoadAndSaveFilesFromResource(assembly, resourceNamePrefix, path, false);
		}
		
		public static IList<string> LoadAndSaveFilesFromResource(Assembly assembly, string resourceNamePrefix, string path, bool overwrite)
		{
			List<string> files = new List<string>();

			// This is a substring test, not a prefix test, so the text may appear anywhere in a
			// resource name; an empty prefix selects every resource.
			string[] resourceNames = assembly.GetManifestResourceNames().Where(name => name.Contains(resourceNamePrefix)).ToArray();

			foreach (string resourceName in resourceNames)
			{
				string[] ss = resourceName.Split('.');

				// Keeps the last two segments, so "App.Scripts.init.sql" becomes "init.sql"; a
				// file name that itself has extra dots keeps only its last two parts.
				string fileName = ss[ss.Length - 2] + "." + ss[ss.Length - 1];
				
				fileName = Path.Combine(path, fileName);

				if (!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);					
				}

				FileInfo fileInfo = new FileInfo(fileName);

				// A failed delete is swallowed. The finally block rebuilds fileInfo because
				// FileInfo caches Exists, and the check below must see the current disk state; if
				// the delete failed, the old file stays and is not rewritten.
				if (overwrite && fileInfo.Exists)
				{
					try
					{
						fileInfo.Delete();
					}
					catch
					{
					}
					finally
					{
						fileInfo = new FileInfo(fileName);
					}
				}

				if (!fileInfo.Exists)
				{
					using (Stream stream = assembly.GetManifestResourceStream(resourceName))
					{
						// A listed resource that yields no stream is skipped and is also left out
						// of the returned list.
						if (stream == null)
							continue;

						// The whole resource is read in one call into a buffer sized by its
						// length, and a short read throws IOException.
						using (FileStream fileStream = File.Create(fileName, (int)stream.Length))
						{
							byte[] bytesInStream = new byte[stream.Length];

							int read = stream.Read(bytesInStream, 0, bytesInStream.Length);

							if (read != bytesInStream.Length)
							{
								throw new IOException();
							}

							fileStream.Write(bytesInStream, 0, bytesInStream.Length);
						}
						
						stream.Close();
					}
				}

				// Holds full paths under path, for newly written and pre-existing files alike.
				files.Add(fileName);
			}

			return files;
		}
		
		/// <summary>
		/// A missing file is ignored, but a failed delete of an existing file throws to the caller.
		/// </summary>
		public static void DeleteLoadedFileFromResource(string fileName)
		{
			FileInfo fileInfo = new FileInfo(fileName);

			if (fileInfo.Exists)
			{
				fileInfo.Delete();
			}
		}

		public static void DeleteLoadedFilesFromResource(IList<string> files)
		{
			foreach (string file in files)
			{
				DeleteLoadedFileFromResource(file);
			}			
		}
		
		/// <summary>
		/// Each batch is trimmed, so a script "A", "GO", "B" yields ["A", "B"]; a missing resource
		/// gives an empty list.
		/// </summary>
		public static List<string> GetSqlScriptFromResource(Assembly assembly, string resourceName)
		{
			List<string> commands = new List<string>();

			using (Stream stream = assembly.GetManifestResourceStream(resourceName))
			{
				if (stream == null)
					return commands;

				// Read as UTF-8 unless a byte order mark names another encoding.
				using (StreamReader streamReader = new StreamReader(stream, Encoding.UTF8))
				{
					StringBuilder commandText = new StringBuilder();

					string line;

					while ((line = streamReader.ReadLine()) != null)
					{
						// A line that is only "GO" (any case, surrounding spaces ignored) ends a
						// batch and is not part of it. Non-blank text after the last GO is added as
						// a final batch, and two GO lines in a row add an empty batch.
						if (String.CompareOrdinal(line.Trim().ToUpper(), "GO") == 0)
						{
							commands.Add(commandText.ToString().Trim());
							commandText = new StringBuilder();
							continue;
						}

						commandText.AppendLine(line);
					}

					string lastCommand = commandText.ToString().Trim();

					if (lastCommand.Length > 0)
					{
						commands.Add(lastCommand);
					}
				}
			}

			return commands;
		}
		
		public static List<string> GetSqlScriptFromResource(string resourceName)
		{
			return GetSqlScriptFromResource(Assembly.GetExecutingAssembly(), resourceName);
		}

		/// <summary>
		/// Only the text before the first GO line is returned, and it is trimmed. Without a GO line
		/// the whole text comes back untrimmed, ending with the line break that AppendLine adds.
		/// </summary>
		public static string GetTextFromResource(Assembly assembly, string resourceName)
		{
			using (Stream stream = assembly.GetManifestResourceStream(resourceName))
			{
				if (stream == null)
					return string.Empty;

				StringBuilder commandText = new StringBuilder();

				using (StreamReader streamReader = new StreamReader(stream, Encoding.UTF8))
				{
					string line;

					while ((line = streamReader.ReadLine()) != null)
					{
						if (String.CompareOrdinal(line.Trim().ToUpper(), "GO") == 0)
						{
							return commandText.ToString().Trim();
						}

						commandText.AppendLine(line);
					}
				}

				return commandText.ToString();
			}
		}
	}
}
