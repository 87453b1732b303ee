/*
 * Extends the cloud-sync base with game-specific metadata and conflict handling. The nested
 * CloudSyncInfo parses key stats from string details and keeps a map from network id to bound zid,
 * which is refreshed from live sessions before each blob save and written under BoundZids.
 * Farm2CloudSync disables sync at startup when the resolve dialog prefab is missing. It also lets
 * the player keep the local or the remote blob, recording the choice and an XP comparison in a
 * header. The player-id-conflict subclass skips uploads and routes normal sync into CAS-failure
 * handling, and its V2 form applies the chosen blob only after a caller-supplied connect action
 * succeeds.
 */
using System;
using System.Collections.Generic;
using Legacy.Wellezo.Zdk;

using UnityEngine;

/// 
/// Farm-specific extensions to Cloud Sync.
/// 

public class Farm2CloudSync : SVCloudSyncV2
{
    /// <summary>
    /// Hides the base CloudSyncInfo. CreateCloudSyncInfo returns this type, and the resolve dialogs
    /// cast to it.
    /// </summary>
    public new class CloudSyncInfo : SVCloudSyncV2.CloudSyncInfo
    {
        protected const string kBoundZids = "BoundZids";
        protected const string kBlobConflictVersion = "BlobConflictVersion";

        /// <summary>
        /// True only when all five stats below parsed to a value in LoadDetails.
        /// </summary>
        public bool AllDetailsPresent;
        public long? LastPlayed;
        public long? Level;
        public long? XP;
        public long? Coins;
        public long? Keys;
        /// <summary>
        /// Maps each network to its zid. It is serialized with string keys of the enum's integer
        /// value.
        /// </summary>
        public Dictionary<ZDKSNID, long> BoundZids = new Dictionary<ZDKSNID, long>();
        public long BlobConflictVersion;

        public override void LoadFromCloudSyncInfo(Dictionary<string, object> cloudSyncInfo)
        {
            base.LoadFromCloudSyncInfo(cloudSyncInfo);

            // Read with an int default of 0 and widened into the long field.
            this.BlobConflictVersion = cloudSyncInfo.GetOrDefault(kBlobConflictVersion, (int)0);

            // Each entry needs an integer key and a value whose invariant string form parses as a
            // long; any other entry is skipped. For example, {"1": 12345} sets
            // BoundZids[(ZDKSNID)1] = 12345. The cast to ZDKSNID does not check that the number is
            // a defined member.
            var boundDict = cloudSyncInfo.GetDictionary(kBoundZids);
            if (boundDict != null)
            {
                foreach (var kvp in boundDict)
                {
                    int snid;
                    long zid;
                    if (int.TryParse(kvp.Key, out snid) && long.TryParse(WellezoConvert.ToStringInvariant(kvp.Value), out zid))
                    {
                        BoundZids[(ZDKSNID)snid] = zid;
                    }
                }
            }
        }

        /// 
        /// Load the key stats from Details, which must already be loaded.
        /// 
        protected override void LoadDetails()
        {
            if (Details != null)
            {
                // The detail keys for the two currencies are the values of these settings, so
                // which fields are read depends on configuration.
                var keysSetting = SVProtoDatabase.GetSetting("HardCostCurrency");
                var coinsSetting = SVProtoDatabase.GetSetting("SoftCostCurrency");

                // These details come down as Strings instead of numbers
                LastPlayed = GetNullableInt64FromString(Details, "lastPlayed");
                Level = GetNullableInt64FromString(Details, "level");
                XP = GetNullableInt64FromString(Details, "xp");
                Keys = GetNullableInt64FromString(Details, (string)keysSetting);
                Coins = GetNullableInt64FromString(Details, (string)coinsSetting);
                // A single missing or unparsable stat makes this false, even if the other four are
                // present.
                AllDetailsPresent = LastPlayed.HasValue && Level.HasValue && XP.HasValue && Keys.HasValue && Coins.HasValue;
            }
        }

        /// <summary>
        /// Returns 0 when either side is missing. For example, Diff(10, 4) is 6 and Diff(10, null)
        /// is 0.
        /// </summary>
        static long Diff(long? v1, long? v2)
        {
            if (v1.HasValue && v2.HasValue)
            {
                return v1.Value - v2.Value;
            }
            else
            {
                return 0;
            }
        }
        
        /// <summary>
        /// A string "42" yields 42. A missing key, an empty string or a non-integer such as "4.5"
        /// yields null.
        /// </summary>
        static long? GetNullableInt64FromString(Dictionary<string, object> dictionary, string key)
        {
            var s = dictionary.GetOrDefault(key, (string)null);
            if (string.IsNullOrEmpty(s))
            {
                return null;
            }
            long val;
            if (long.TryParse(s, out val))
            {
                return val;
            }
            else
            {
                return null;
            }
        }

        public override BlobSaveDictionary SaveToCloudSyncInfo()
        {
            var cloudSyncInfo = base.SaveToCloudSyncInfo();
            // Adds the bound-zid map on top of whatever fields the base writes.
            cloudSyncInfo.Add(kBoundZids, BoundZidsToDictionary());
            return cloudSyncInfo;
        }

        /// <summary>
        /// Keys are written as the invariant string of the enum's integer value, which is the
        /// format LoadFromCloudSyncInfo parses back.
        /// </summary>
        protected BlobSaveDictionary BoundZidsToDictionary()
        {
            var dict = new BlobSaveDictionary();
            foreach (var kvp in BoundZids)
            {
                var snid = (int)kvp.Key;
                dict.Add(WellezoConvert.ToStringInvariant(snid), kvp.Value);
            }
            return dict;
        }

        /// <summary>
        /// Called before a blob save, so the saved BoundZids reflect the sessions open at that
        /// moment.
        /// </summary>
        public override void OnSavingBlob()
        {
            RefreshBoundZids(WellezoUsersessionManager.Singleton);
        }

        /// <summary>
        /// Skips Anonymous and any network with no session. Entries are only added or overwritten,
        /// never removed, so a zid stays in the map after its session is gone.
        /// </summary>
        protected void RefreshBoundZids(WellezoUsersessionManager usm)
        {
            var snids = (ZDKSNID[])System.Enum.GetValues(typeof(ZDKSNID));
            foreach (var snid in snids)
            {
                if (snid == ZDKSNID.Anonymous)
                {
                    continue;
                }

                var session = usm.GetSession(snid, false);
                if (session == null)
                {
                    continue;
                }
                
                BoundZids[snid] = session.Zid;
            }
        }
    }

    /// <summary>
    /// Header name under which ShowManualResolveDialog records which blob the player picked.
    /// </summary>
    protected const string kBlobChooserHeaderKey = "BLOBCHOOSER";

    public Farm2CloudSync(System.Func<string> playerIdPredicate, string blobType, ISVLocalBlobStorageImmediate localBlobStore, UniqueIDTracker idTracker) :
        base(playerIdPredicate, blobType, localBlobStore, idTracker)
    {
    }

    /// <summary>
    /// Factory override, so the base creates a fresh instance of this same subclass.
    /// </summary>
    public override SVCloudSyncV2 New(System.Func<string> playerIdPredicate, string blobType, ISVLocalBlobStorageImmediate localBlobStore, UniqueIDTracker idTracker)
    {
        return new Farm2CloudSync(playerIdPredicate, blobType, localBlobStore, idTracker);
    }

    public override SVCloudSyncV2.CloudSyncInfo CreateCloudSyncInfo()
    {
        return new CloudSyncInfo();
    }

    /// <summary>
    /// Without the resolve dialog prefab, sync is disabled before the base runs, so a conflict
    /// cannot reach ShowManualResolveDialog with no dialog to show.
    /// </summary>
    public override void StartupSync(SyncResultHandler callback)
    {
        if (!SVUIManager.Instance.DoesCustomDialogPrefabExist<Farm2CloudSyncResolveDialog>())
        {
            AddDisabler();
        }

        base.StartupSync(callback);
    }

    protected override void CustomResolveConflict(SVCloudSyncV2.CloudSyncInfo remoteInfo, SVCloudSyncV2.CloudSyncInfo localInfo, byte[] remoteCompressedBlob, SyncResultHandler callback)
    {
        base.CustomResolveConflict(remoteInfo, localInfo, remoteCompressedBlob, callback);
    }

    protected override void ShowManualResolveDialog(SVCloudSyncV2.CloudSyncInfo remoteInfo, SVCloudSyncV2.CloudSyncInfo localInfo, byte[] remoteCompressedBlob, SyncResultHandler callback)
    {
        // If the dialog cannot be opened or lacks the component, CAS and the id tracker are
        // invalidated, sync is disabled and the callback gets Disabled.
        var dialogObj = SVUIManager.Instance.OpenDialogByName("CloudSyncResolve");
        Farm2CloudSyncResolveDialog dialog = null;
        if (dialogObj != null)
        {
            dialog = dialogObj.GetComponent<Farm2CloudSyncResolveDialog>();
        }
        if (dialog == null)
        {
            LogError("ShowManualResolveDialog: Dialog prefab missing.  Calling InvalidateCAS, disabling further sync, and bailing out.");
            InvalidateCASAndIdTracker();
            AddDisabler();
            OperationComplete(callback, SyncResult.Disabled);
            return;
        }

        var statSummary = "not set";
        // Local XP minus remote XP. It becomes null if either XP is null, and then both
        // comparisons below are false, so the tag reads SAME. For example, local 500 and remote
        // 300 give 200: keeping local records "CHOSE_LOCAL_MORE" and keeping remote records
        // "CHOSE_REMOTE_LESS", each followed by statSummary.
        long? localMoreDifference = 0;
        var localInfo2 = localInfo as CloudSyncInfo;
        var remoteInfo2 = remoteInfo as CloudSyncInfo;
        if (localInfo2 != null && remoteInfo2 != null)
        {
            statSummary = string.Format(" Local [level:{0}, xp:{1}, lastPlayed:{2}] Remote [level:{3}, xp:{4}, lastPlayed:{5}]",
                localInfo2.Level, localInfo2.XP, localInfo2.LastPlayed, remoteInfo2.Level, remoteInfo2.XP, remoteInfo2.LastPlayed);
            localMoreDifference = localInfo2.XP - remoteInfo2.XP;
        }

        // These are direct casts, so info objects of another non-null type throw
        // InvalidCastException here.
        dialog.DisplayLocalVsRemoteOptions(
            (CloudSyncInfo)localInfo,
            (CloudSyncInfo)remoteInfo,
            false,
            (Farm2CloudSyncResolveDialog.Choice choice) =>
            {
                // Any choice other than KeepLocal is handled as keeping the remote blob.
                if (choice == Farm2CloudSyncResolveDialog.Choice.KeepLocal)
                {
                    LogVerbose("ShowManualResolveDialog: User picked the local blob.  Calling KeepLocalBlob.");
                    SVDebugLog.SplunkLog("Player chose local blob", "ManualBlobConflictResolution");
                    AddHeader(kBlobChooserHeaderKey, "CHOSE_LOCAL_"
                        + (localMoreDifference > 0 ? "MORE" : localMoreDifference < 0 ? "LESS" : "SAME")
                        + statSummary);
                    KeepLocalBlob(callback);
                }
                else
                {
                    LogVerbose("ShowManualResolveDialog: User picked the remote blob.  Calling KeepRemoteBlob.");
                    SVDebugLog.SplunkLog("Player chose remote blob", "ManualBlobConflictResolution");
                    AddHeader(kBlobChooserHeaderKey, "CHOSE_REMOTE_"
                        + (localMoreDifference < 0 ? "MORE" : localMoreDifference > 0 ? "LESS" : "SAME")
                        + statSummary);
                    KeepRemoteBlob(remoteCompressedBlob, callback);
                }
            },
            ZDKSNID.Anonymous
        );
    }
}

/// 
/// Cloud sync used when the player ID is in conflict.
/// 
public class Farm2CloudSyncPlayerIdConflict : Farm2CloudSync
{
    public Farm2CloudSyncPlayerIdConflict(System.Func<string> playerIdPredicate, string blobType, ISVLocalBlobStorageImmediate localBlobStore, UniqueIDTracker idTracker) :
        base(playerIdPredicate, blobType, localBlobStore, idTracker)
    {
    }

    /// <summary>
    /// Factory override, so any sync the base creates later is also the conflict variant.
    /// </summary>
    public override SVCloudSyncV2 New(System.Func<string> playerIdPredicate, string blobType, ISVLocalBlobStorageImmediate localBlobStore, UniqueIDTracker idTracker)
    {
        return new Farm2CloudSyncPlayerIdConflict(playerIdPredicate, blobType, localBlobStore, idTracker);
    }

    /// 
    /// Skips the upload, reloads the local blob and handles it as a CAS failure.
    /// 
    public override void NormalSync(SyncResultHandler callback)
    {
        // If the local blob didn't load, there's nothing we can do.
        if (!LocalBlobStore.IsValid())
        {
            LogVerbose("NormalSync: Local blob still does not exist.  Bailing out.");
            OperationComplete(callback, SyncResult.NoActionTaken);
            return;
        }

        // Reloads the stored local blob and goes straight to CAS-failure handling, so no upload is
        // attempted.
        LogVerbose("NormalSync: Skipping upload.  Calling HandleCASFailure.");
        LocalBlobStore.ReadContentsFromLocalStorageImmediate();
        HandleCASFailure(callback);
    }

    #region FARMVILLE SPECIFIC

    /// <summary>
    /// Does nothing unless the runtime flag AbsorbAdminModificationCounterDifference equals 1.
    /// Every path returns false.
    /// </summary>
    protected override bool HandleAdminModificationCounterDifference(SVCloudSyncV2.CloudSyncInfo remoteBlob, SVCloudSyncV2.CloudSyncInfo localBlob, byte[] remoteCompressedBlob, SyncResultHandler callback)
    {
        if (SVZRuntime.GetOrDefault("AbsorbAdminModificationCounterDifference", (int)0) == 1)
        {
            // If AdminModificationCounter in the local blob is different than the remote blob, change it so they match.
            if (remoteBlob.AdminModificationCounter > localBlob.AdminModificationCounter)
            {
                // A higher remote counter is copied into the local info, into the game manager's
                // local info, and into the stored blob's JSON, and then CAS is invalidated.
                localBlob.AdminModificationCounter = remoteBlob.AdminModificationCounter;

                // Update the data on disk as well
                SVGameManager.Instance.LocalCloudSyncInfo.AdminModificationCounter = localBlob.AdminModificationCounter;
                LocalBlobStore.ReadContentsFromLocalStorageImmediate(forceReadEvenIfExists: true);
                // The counter lives at MetaData.CloudSyncInfo.AdminModificationCounter in the
                // stored JSON. If any level is missing, nothing is rewritten on disk, but CAS is
                // still invalidated.
                var d = Legacy.Wellezo.Zdk.ZMiniJSON.Json.Deserialize(LocalBlobStore.Contents) as Dictionary<string, object>;
                var metaData = d != null ? d.GetDictionary("MetaData") : null;
                var cloudSyncInfo = metaData != null ? metaData.GetDictionary("CloudSyncInfo") : null;
                if (cloudSyncInfo != null)
                {
                    cloudSyncInfo["AdminModificationCounter"] = localBlob.AdminModificationCounter;
                    // Drops the compressed copy before replacing Contents with the edited JSON and
                    // writing it out.
                    LocalBlobStore.CompressedContents = null;
                    LocalBlobStore.Contents = Legacy.Wellezo.Zdk.ZMiniJSON.Json.Serialize(d);
                    LocalBlobStore.WriteContentsToLocalStorageImmediate();
                }

                InvalidateCASAndIdTracker();
            }

            // If the remote blob value is lower, then just overwrite the remote blob's value to be equal to local.
            else
            {
                // Equal or lower remote counters also reach this branch. The remote value is set
                // to the local one, which leaves equal counters unchanged.
                remoteBlob.AdminModificationCounter = localBlob.AdminModificationCounter;
            }
        }

        return false;
    }

    #endregion

    /// <summary>
    /// Reports Uploaded without uploading anything.
    /// </summary>
    protected override void KeepLocalBlob(SyncResultHandler callback)
    {
        // Skip the upload.
        OperationComplete(callback, SyncResult.Uploaded);
    }
}

public class Farm2CloudSyncPlayerIdConflictV2 : Farm2CloudSyncPlayerIdConflict
{
    /// <summary>
    /// Receives a completion callback that must be called with the connect result. The chosen blob
    /// is applied only when that result is true.
    /// </summary>
    private Action<Action<bool>> _connectAction;
    /// <summary>
    /// Called when the base resolves with false, or when the player cancels the dialog.
    /// </summary>
    private Action _cancelAction;
    /// <summary>
    /// Called once the dialog is shown, before the player makes a choice.
    /// </summary>
    private Action _cancelTimeoutAction;
    /// <summary>
    /// Network id passed to the resolve dialog.
    /// </summary>
    private ZDKSNID _snid;
    
	public Farm2CloudSyncPlayerIdConflictV2(System.Func<string> playerIdPredicate, string blobType, 
	                                        ISVLocalBlobStorageImmediate localBlobStore, UniqueIDTracker idTracker,
											Action<Action<bool>> connectAction, Action cancelAction, Action cancelTimeoutAction, ZDKSNID snid) :
		base(playerIdPredicate, blobType, localBlobStore, idTracker)
	{
	    _connectAction = connectAction;
	    _cancelAction = cancelAction;
	    _cancelTimeoutAction = cancelTimeoutAction;
	    _snid = snid;
	}

    protected override bool ResolveConflict(byte[] remoteCompressedBlob, SyncResultHandler callback)
    {
        // When the base reports false, the cancel action also runs before the result is returned.
        var conflict = base.ResolveConflict(remoteCompressedBlob, callback);
        if(!conflict && _cancelAction != null)
        {
            _cancelAction();
        }
            
        return conflict;
    }

    protected override void ShowManualResolveDialog(SVCloudSyncV2.CloudSyncInfo remoteInfo, SVCloudSyncV2.CloudSyncInfo localInfo, byte[] remoteCompressedBlob, SyncResultHandler callback)
    {
        // Opens the "LoginFlow" dialog rather than "CloudSyncResolve". A missing dialog is handled
        // the same way as in the parent class.
        var dialogObj = SVUIManager.Instance.OpenDialogByName("LoginFlow");
        Farm2CloudSyncResolveDialog dialog = null;
        if (dialogObj != null)
        {
            dialog = dialogObj.GetComponent<Farm2CloudSyncResolveDialog>();
        }
        if (dialog == null)
        {
            LogError("ShowManualResolveDialog: Dialog prefab missing.  Calling InvalidateCAS, disabling further sync, and bailing out.");
            InvalidateCASAndIdTracker();
            AddDisabler();
            OperationComplete(callback, SyncResult.Disabled);
            return;
        }

        if (_cancelTimeoutAction != null)
            _cancelTimeoutAction();
        
        var statSummary = "not set";
        long? localMoreDifference = 0;
        var localInfo2 = localInfo as CloudSyncInfo;
        var remoteInfo2 = remoteInfo as CloudSyncInfo;
        if (localInfo2 != null && remoteInfo2 != null)
        {
            statSummary = string.Format(" Local [level:{0}, xp:{1}, lastPlayed:{2}] Remote [level:{3}, xp:{4}, lastPlayed:{5}]",
                localInfo2.Level, localInfo2.XP, localInfo2.LastPlayed, remoteInfo2.Level, remoteInfo2.XP, remoteInfo2.LastPlayed);
            localMoreDifference = localInfo2.XP - remoteInfo2.XP;

        }

        dialog.DisplayLocalVsRemoteOptions(
            (CloudSyncInfo)localInfo,
            (CloudSyncInfo)remoteInfo,
            true,
            (Farm2CloudSyncResolveDialog.Choice choice) =>
            {
                // Cancelling runs the cancel action and completes with NoActionTaken, without
                // calling the connect action.
                if (choice == Farm2CloudSyncResolveDialog.Choice.Cancel)
                {
                    LogVerbose("ShowManualResolveDialog: Cancelled Blob Selection");
                    if (_cancelAction != null)
                        _cancelAction();

                    OperationComplete(callback, SyncResult.NoActionTaken);
                    return;
                }
                
                if (choice == Farm2CloudSyncResolveDialog.Choice.KeepLocal)
                {
                    LogVerbose("ShowManualResolveDialog: User picked the local blob.");
                    SVDebugLog.SplunkLog("Player chose local blob", "ManualBlobConflictResolution");
                    // The header is added before the connect action runs, so it is recorded even
                    // when connecting later fails.
                    AddHeader(kBlobChooserHeaderKey, "CHOSE_LOCAL_"
                              + (localMoreDifference > 0 ? "MORE" : localMoreDifference < 0 ? "LESS" : "SAME")
                              + statSummary);

                }
                else if (choice == Farm2CloudSyncResolveDialog.Choice.KeepRemote)
                {
                    LogVerbose("ShowManualResolveDialog: User picked the remote blob.");
                    SVDebugLog.SplunkLog("Player chose remote blob", "ManualBlobConflictResolution");
                    AddHeader(kBlobChooserHeaderKey, "CHOSE_REMOTE_"
                              + (localMoreDifference < 0 ? "MORE" : localMoreDifference > 0 ? "LESS" : "SAME")
                              + statSummary);
                }

                // The chosen blob is applied only after the connect action reports success; if it
                // fails or is missing, the sync completes with NoActionTaken.
                if (_connectAction != null)
                {
                    System.Action<bool> actionResponse = (bool success) => {
                        if(success)
                        {
                            if (choice == Farm2CloudSyncResolveDialog.Choice.KeepLocal)
                            {
                                LogVerbose("Finishing Keep Local");
                                KeepLocalBlob(callback);
                            }
                            else if (choice == Farm2CloudSyncResolveDialog.Choice.KeepRemote)
                            {
                                LogVerbose("Finishing Keep Remote");
                                // Keeping remote writes the remote bytes over the local blob and
                                // calls KeepLocalBlob with null. KeepLocalBlob's Uploaded result
                                // therefore goes to no caller, and the caller receives Downloaded
                                // instead.
                                OverwriteLocalBlob(remoteCompressedBlob);
                                KeepLocalBlob(null);
                                OperationComplete(callback, SyncResult.Downloaded);
                            }
                        }
                        else
                        {
                            OperationComplete(callback, SyncResult.NoActionTaken);
                        }
                    };
                    _connectAction(actionResponse);
                }
                else
                {
                    OperationComplete(callback, SyncResult.NoActionTaken);
                }
            },
            _snid
        );
    }
}
