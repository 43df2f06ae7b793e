#region using

using System;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;

using ZENMETRA.Common.Localization.Resource;
using ZENMETRA.Common.Utils.Diagnostics.Tracing;
using ZENMETRA.Common.Types.Patterns;

#endregion

namespace ZENMETRA.Common.Utils.Extensions
{
	/// <summary> FileSystemExtensions </summary>
	internal static class FileSystemExtensions
	{
		/// <summary> Copy directory </summary>
		/// <param name="source"> Folder to be copied </param>
		/// <param name="target"> Target folder </param>
		public static void CopyDirectory(string source, string target)
		{
			var sourceDirectory = new DirectoryInfo(source);
			var targetDirectory = new DirectoryInfo(target);
			CopyDirectory(sourceDirectory, targetDirectory);
		}

		/// <summary> Copy directory recursivly to a new folder </summary>
		/// <param name="source"> Folder to be copied </param>
		/// <param name="target"> Target folder </param>
		public static void CopyDirectory(DirectoryInfo source, DirectoryInfo target)
		{
			// Creating the target first also creates any missing parent folders.
			if (!Directory.Exists(target.FullName))
			{
				Directory.CreateDirectory(target.FullName);
			}

			// copy files directly
			foreach (var file in source.GetFiles())
			{
				// Existing files of the same name are overwritten; files present only in the
				// target are kept.
				file.CopyTo(Path.Combine(target.ToString(), file.Name), true);
			}

			// copy subfolders recursivly
			foreach (var sourceSubdirectory in source.GetDirectories())
			{
				// CreateSubdirectory returns the existing folder if it is already there.
				var targetSubdirectory = target.CreateSubdirectory(sourceSubdirectory.Name);
				CopyDirectory(sourceSubdirectory, targetSubdirectory);
			}
		}

		/// <summary> Get relative path from a base path </summary>
		/// <param name="fullPath"> Directory </param>
		/// <param name="basePath"> Parent directory </param>
		/// <returns> Relative path </returns>
		public static string GetRelativePath(string fullPath, string basePath)
		{
			// Require trailing backslash for basePath for MakeRelativeUri to work properly
			if (!basePath.EndsWith("\\"))
			{
				// Without the trailing backslash, Uri treats the last segment as a file and the
				// result would be relative to its parent. Example: base C:\data and full
				// C:\data\in\a.txt give in\a.txt.
				basePath += "\\";
			}

			var baseUri = new Uri(basePath);
			var fullUri = new Uri(fullPath);

			var relativeUri = baseUri.MakeRelativeUri(fullUri);

			// Uri output uses forward slashes and percent escapes; only %20 is turned back into a
			// space.
			var result =
				relativeUri.ToString().Replace("/", "\\").Replace("%20", " ");

			return result;
		}

		public static void DeleteDirectory(string path, bool recursive, bool deleteRoot)
		{
			if (!recursive)
			{
				// Directory.Delete without recursion throws if the folder is not empty.
				Directory.Delete(path);
				return;
			}

			DeleteDirectoryRecursive(path, deleteRoot);
		}

		public static void DeleteDirectory(string path, bool recursive)
		{
			DeleteDirectory(path, recursive, true);
		}

		public static void DeleteDirectory(string path)
		{
			DeleteDirectory(path, true, true);
		}

		public static bool PermissionAllowedOnDir(string path, FileSystemRights right)
		{
			var allow = false;
			var deny = false;

			var securityRules = Directory.GetAccessControl(path);
			if (securityRules.NotAssigned())
			{
				return false;
			}

			// Inherited rules are included, identified by SID.
			var accessRules = securityRules.GetAccessRules(true, true, typeof(SecurityIdentifier));

			if (accessRules.NotAssigned())
			{
				return false;
			}

			var fileSystemRules = accessRules.OfType<FileSystemAccessRule>().ToList();

			fileSystemRules.ForEach(rule =>
			{
				// A rule counts only if it covers every bit in right.
				if ((rule.FileSystemRights & right) != right)
				{
					return;
				}

				if (rule.AccessControlType == AccessControlType.Allow)
				{
					allow = true;
					return;
				}

				if (rule.AccessControlType == AccessControlType.Deny)
				{
					deny = true;
				}
			});

			// One matching Deny outweighs any number of Allows, and no matching Allow gives false.
			return allow && !deny;
		}

		public static bool CreateWriteAllowedOnDir(string path)
		{
			// Write already includes the WriteData and AppendData bits, but the separate checks
			// also catch Deny rules set on just one of those bits.
			return PermissionAllowedOnDir(path, FileSystemRights.Write) && PermissionAllowedOnDir(path, FileSystemRights.WriteData) && PermissionAllowedOnDir(path, FileSystemRights.AppendData);
		}

		/// <summary> Will check and create a directory if not existing, will also check for read/write on dir, to the user running this logic... </summary>
		/// <param name="path"> The rectory path to check </param>
		/// <param name="throwExceptions"> If an error occures, should it retrow the error. </param>
		public static bool CreateAndCheckReadWriteOnDir(string path, bool throwExceptions = false)
		{
			var returnVal = true;

			try
			{
				if (!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}
			}
			catch (Exception e)
			{
				// A creation failure is logged and, unless rethrown, the rights check is skipped
				// and false returned.
				returnVal = false;
				NSingleton<NTrace>.Instance().Error(Translator.Translate(ResourceEnum.FileSystemUnableToCreate, true, path), e, false);

				if (throwExceptions)
				{
					throw;
				}
			}

			if (returnVal && !CreateWriteAllowedOnDir(path))
			{
				if (throwExceptions)
				{
					throw new Exception(Translator.Translate(ResourceEnum.FileSystemMissingTargetDirAccessRights, true, path).Value);
				}

				return false;
			}

			return returnVal;
		}

		//  Private Methods ==========================================================================================================
		/// <summary> This will do the recursive work of doing a full delete of a directory, including files read only </summary>
		/// <param name="path"> Path to directory </param>
		/// <param name="deleteRoot"> Should the root directory also be deleted or only the containing structure </param>
		private static void DeleteDirectoryRecursive(string path, bool deleteRoot)
		{
			var files = Directory.GetFiles(path);
			var dirs = Directory.GetDirectories(path);

			foreach (var file in files)
			{
				// Clearing the attributes lets read-only files be deleted.
				File.SetAttributes(file, FileAttributes.Normal);
				File.Delete(file);
			}

			foreach (var dir in dirs)
			{
				// Subfolders are always removed; deleteRoot applies only to the top folder.
				DeleteDirectoryRecursive(dir, true);
			}

			if (deleteRoot)
			{
				Directory.Delete(path, false);
			}
		}
	}
}
