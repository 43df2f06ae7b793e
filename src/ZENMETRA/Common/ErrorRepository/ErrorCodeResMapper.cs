/*
 * Turns an enum member into an error code by combining three attribute values: the assembly's
 * NProjectCollectionAttribute, the enum type's NProjectInitialsAttribute and the member's
 * NProjectErrorCodeAttribute. Each lookup has its own static dictionary guarded by its own
 * ReaderWriterLockSlim, entered in upgradeable mode and upgraded to write only on a cache miss.
 * GetErrorCode and GetErrorCodeString are the public entry points; GetProjectErrorCode calls the
 * two type-level lookups while still holding its own lock, so their locks are always taken after
 * the error-code lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ZENMETRA.Common.ErrorRepository;
using ZENMETRA.Common.ErrorRepository.Attributes;
using ZENMETRA.Common.Localization;
using ZENMETRA.Common.Localization.Attributes;
using ZENMETRA.Common.Localization.Resource;
using ZENMETRA.Common.Utils.Extensions;

namespace ZENMETRA.Common.ErrorRepository
{
	internal static class ErrorCodeResMapper
	{
		#region Project collections

		private static ReaderWriterLockSlim projCollectionLocker = new ReaderWriterLockSlim();
		private static Dictionary<Type, NProjectCollectionAttribute> ProjectCollectionDict = new Dictionary<Type, NProjectCollectionAttribute>();

		private static NProjectCollectionAttribute GetCollectionAttr(Type enumType)
		{
			NProjectCollectionAttribute collectionAttr = null;
			try
			{
				// Only one thread may hold the upgradeable lock at a time, so concurrent lookups
				// run one after another even on cache hits.
				projCollectionLocker.EnterUpgradeableReadLock();
				collectionAttr = ProjectCollectionDict.ContainsKey(enumType) ? ProjectCollectionDict[enumType] : null;
				if (collectionAttr.NotAssigned())
				{
					projCollectionLocker.EnterWriteLock();
					collectionAttr = enumType.Assembly.GetCustomAttributes(typeof(NProjectCollectionAttribute), false).FirstOrDefault() as NProjectCollectionAttribute;
					// A missing attribute is not cached, so an assembly without one is read
					// through reflection again on every call.
					if (collectionAttr.Assigned())
						ProjectCollectionDict.AddOrUpdate(enumType, collectionAttr);
				}
				return collectionAttr;
			}
			finally
			{
				// The write lock must be released before the upgradeable lock, and it is held only
				// on the miss path, hence the check.
				if (projCollectionLocker.IsWriteLockHeld)
					projCollectionLocker.ExitWriteLock();

				projCollectionLocker.ExitUpgradeableReadLock();
			}
		}

		#endregion

		#region Project initials

		private static ReaderWriterLockSlim projInitialsLocker = new ReaderWriterLockSlim();
		private static Dictionary<Type, NProjectInitialsAttribute> ProjectInitialsDict = new Dictionary<Type, NProjectInitialsAttribute>();

		private static NProjectInitialsAttribute GetProjectInitialsAttr(Type enumType)
		{
			NProjectInitialsAttribute initialsAttr = null;
			try
			{
				projInitialsLocker.EnterUpgradeableReadLock();
				initialsAttr = ProjectInitialsDict.ContainsKey(enumType) ? ProjectInitialsDict[enumType] : null;
				if (initialsAttr.NotAssigned())
				{
					projInitialsLocker.EnterWriteLock();
					// Read from the enum type itself without inheritance; building
					// NProjectInitialsAttribute here also runs its duplicate-code validation,
					// which can throw out of this method.
					initialsAttr = enumType.GetCustomAttributes(typeof(NProjectInitialsAttribute), false).FirstOrDefault() as NProjectInitialsAttribute;
					if (initialsAttr.Assigned())
						ProjectInitialsDict.AddOrUpdate(enumType, initialsAttr);
				}
				return initialsAttr;
			}
			finally
			{
				if (projInitialsLocker.IsWriteLockHeld)
					projInitialsLocker.ExitWriteLock();

				projInitialsLocker.ExitUpgradeableReadLock();
			}
		}

		#endregion

		#region ErrorCode collections

		private static ReaderWriterLockSlim projErrorCodeLocker = new ReaderWriterLockSlim();
		private static Dictionary<Enum, string> ProjectErrorCodeDict = new Dictionary<Enum, string>();

		private static string GetProjectErrorCode(Enum key)
		{
			string errCode = String.Empty;
			try
			{
				projErrorCodeLocker.EnterUpgradeableReadLock();
				// The cache stores an empty string for members without an error-code attribute, so
				// only a true miss (null) triggers reflection.
				errCode = ProjectErrorCodeDict.ContainsKey(key) ? ProjectErrorCodeDict[key] : null;
				if (errCode == null)
				{
					projErrorCodeLocker.EnterWriteLock();
					var errorCodeAttr = key.GetCustomAttribute<NProjectErrorCodeAttribute>(true);
					errCode = errorCodeAttr.Assigned() ? errorCodeAttr.ToString() : String.Empty;
					if (errCode.Assigned())
					{
						var keyType = key.GetType();
						var collectionAttr = GetCollectionAttr(keyType);
						var initialsAttr = GetProjectInitialsAttr(keyType);
						// Collection text and initials text each get a "-" suffix through
						// AddSfxIfSrcExists and precede the number; an absent attribute
						// contributes nothing.
						errCode =
							(collectionAttr.Assigned() ? collectionAttr.ToString().AddSfxIfSrcExists("-") : String.Empty) +
							(initialsAttr.Assigned() ? initialsAttr.ToString().AddSfxIfSrcExists("-") : String.Empty) +
							errCode;
					}
					ProjectErrorCodeDict.AddOrUpdate(key, errCode);
				}
				return errCode;
			}
			finally
			{
				if (projErrorCodeLocker.IsWriteLockHeld)
					projErrorCodeLocker.ExitWriteLock();

				projErrorCodeLocker.ExitUpgradeableReadLock();
			}
		}

		#endregion

		public static string GetErrorCode(this Enum key)
		{
			return GetProjectErrorCode(key);
		}

		/// <summary>
		/// A member without a code returns its empty result untranslated; otherwise the code is
		/// wrapped in the ResourceEnum.Error message and, when usePfxSfx is set, in square
		/// brackets.
		/// </summary>
		public static string GetErrorCodeString(this Enum key, bool usePfxSfx = false)
		{
			string result = GetErrorCode(key);
			if (result.Assigned())
			{
				result = ResourceEnum.Error.Translate(true, result).Value;
				if (usePfxSfx)
					result = result.AddPfxIfSrcExists("[").AddSfxIfSrcExists("]");
			}
			return result;
		}

	}
}
