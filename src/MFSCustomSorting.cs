/*
 * Reorders a friend list in place for display, either by a scoring field or by putting app users
 * and other friends into a head section at a target share. The three SortFor... entry points each
 * read an integer variant from EosManager for their own key and pass the list to one of the sort
 * helpers. A variant with no matching case leaves the list untouched. Whether a friend counts as
 * an app user comes from isAppUser when the app code is Unknown, or from PlaysApp(app) otherwise,
 * and that test also breaks ties in every comparator. The list object is changed in place; the ref
 * reference is never reassigned.
 */
using System;
using System.Collections.Generic;
public static class MFSCustomSorting
{
	/// <summary>
	/// Splits friends into app users and others, keeping each group's original order, then rebuilds
	/// the list as a head of up to 50 entries followed by all leftovers. Example: 30 app users, 100
	/// others, ratio 0.2, appUserFirst false. The counts are min(10,30)=10 and min(40,100)=40, so
	/// the list becomes 40 others, 10 app users, the remaining 20 app users, then the remaining 60
	/// others.
	/// </summary>
	public static void SortFriendsWithRatio(ref List<Friend> friends, float appUserRatio, bool appUserFirst, WellezoApps.AppCode app = WellezoApps.AppCode.Unknown)
	{
		List<Friend> toCheatFriends = new List<Friend>(0); //cheat appuser list
		List<Friend> nonCheatFriends = new List<Friend>(0); //cheat nonappuser list
		foreach (Friend f in friends)
		{
			bool isAppUser = false;
			if (app == WellezoApps.AppCode.Unknown)
			{
				isAppUser = f.isAppUser;
			}
			else
			{
				isAppUser = f.PlaysApp(app);
			}

			if (isAppUser)
			{
				toCheatFriends.Add(f);
			}
			else
			{
				nonCheatFriends.Add(f);
			}
		}
		friends.Clear();
		// Ratios outside 0..1 are clamped, so neither share of the 50-entry head goes negative.
		appUserRatio = Math.Max(Math.Min(1.0f, appUserRatio), 0.0f);
		// Each head count is capped by its group's size, so a short group makes the head smaller
		// instead of being filled from the other group, and the GetRange calls below stay in
		// range.
		int cheatCnts = Math.Min((int)Math.Round(appUserRatio * 50), toCheatFriends.Count);
		int nonCheatCnts = Math.Min((int)Math.Round((1 - appUserRatio) * 50), nonCheatFriends.Count);
		if (appUserFirst)
		{
			friends.AddRange(toCheatFriends.GetRange(0, cheatCnts));
			friends.AddRange(nonCheatFriends.GetRange(0, nonCheatCnts));
		}
		else
		{
			friends.AddRange(nonCheatFriends.GetRange(0, nonCheatCnts));
			friends.AddRange(toCheatFriends.GetRange(0, cheatCnts));
		}
		// Leftovers are appended with app users first whatever appUserFirst says; a group that was
		// fully used in the head adds nothing here.
		if (cheatCnts < toCheatFriends.Count)
		{
			friends.AddRange(toCheatFriends.GetRange(cheatCnts, toCheatFriends.Count - cheatCnts));
		}
		if (nonCheatCnts < nonCheatFriends.Count)
		{
			friends.AddRange(nonCheatFriends.GetRange(nonCheatCnts, nonCheatFriends.Count - nonCheatCnts));
		}
	}

	/// <summary>
	/// Uses isAppUser as the tie-break.
	/// </summary>
	public static void SortFriendsOnLiklihoodToInstall(ref List<Friend> friends)
	{
		SortFriendsOnLiklihoodToInstall(ref friends, WellezoApps.AppCode.Unknown);
	}

	/// <summary>
	/// Orders by installLiklihood, highest first; ties put app users ahead of others. List.Sort is
	/// not stable, so friends equal on both keys may swap relative order.
	/// </summary>
	public static void SortFriendsOnLiklihoodToInstall(ref List<Friend> friends, WellezoApps.AppCode app)
	{
		if(app == WellezoApps.AppCode.Unknown)
		{
			friends.Sort((Friend a, Friend b) =>
			{
				if (a.installLiklihood > b.installLiklihood)
				{
					return -1;
				}
				else if (a.installLiklihood < b.installLiklihood)
				{
					return 1;
				}
				else
				{
					if ((a.isAppUser) && (!b.isAppUser))
					{
						return -1;
					}
					else if ((!a.isAppUser) && (b.isAppUser))
					{
						return 1;
					}
					return 0;

				}
			});
		}
		else
		{
			friends.Sort((Friend a, Friend b) =>
			{
				if (a.installLiklihood > b.installLiklihood)
				{
					return -1;
				}
				else if (a.installLiklihood < b.installLiklihood)
				{
					return 1;
				}
				else
				{
					if ((a.PlaysApp(app)) && (!b.PlaysApp(app)))
					{
						return -1;
					}
					else if ((!a.PlaysApp(app)) && (b.PlaysApp(app)))
					{
						return 1;
					}
					return 0;

				}
			});
		}

	}

	/// <summary>
	/// Orders by churnLiklihood ascending, so the friends least likely to churn come first; ties
	/// favour app users as in the install sort.
	/// </summary>
	public static void SortFriendsOnLiklihoodToRetain(ref List<Friend> friends, WellezoApps.AppCode app = WellezoApps.AppCode.Unknown)
	{
		if (app == WellezoApps.AppCode.Unknown)
		{
			friends.Sort((Friend a, Friend b) =>
			{
				if (a.churnLiklihood > b.churnLiklihood)
				{
					return 1;
				}
				else if (a.churnLiklihood < b.churnLiklihood)
				{
					return -1;
				}
				else
				{
					if ((a.isAppUser) && (!b.isAppUser))
					{
						return -1;
					}
					else if ((!a.isAppUser) && (b.isAppUser))
					{
						return 1;
					}
					return 0;

				}
			});
		}
		else
		{
			friends.Sort((Friend a, Friend b) =>
			{
				if (a.churnLiklihood > b.churnLiklihood)
				{
					return 1;
				}
				else if (a.churnLiklihood < b.churnLiklihood)
				{
					return -1;
				}
				else
				{
					if ((a.PlaysApp(app)) && (!b.PlaysApp(app)))
					{
						return -1;
					}
					else if ((!a.PlaysApp(app)) && (b.PlaysApp(app)))
					{
						return 1;
					}
					return 0;

				}
			});
		}
	}

	/// <summary>
	/// Orders by lastPlayTimeStamp descending, most recent first, with the same app-user tie-break.
	/// </summary>
	public static void SortFriendsOnLapserStatus(ref List<Friend> friends, WellezoApps.AppCode app = WellezoApps.AppCode.Unknown)
	{
		if (app == WellezoApps.AppCode.Unknown)
		{
			friends.Sort((Friend a, Friend b) =>
			{

				if (a.lastPlayTimeStamp > b.lastPlayTimeStamp)
				{
					return -1;
				}
				else if (a.lastPlayTimeStamp < b.lastPlayTimeStamp)
				{
					return 1;
				}
				else
				{
					if ((a.isAppUser) && (!b.isAppUser))
					{
						return -1;
					}
					else if ((!a.isAppUser) && (b.isAppUser))
					{
						return 1;
					}
					return 0;

				}
			});

		}
		else
		{
			friends.Sort((Friend a, Friend b) =>
			{

				if (a.lastPlayTimeStamp > b.lastPlayTimeStamp)
				{
					return -1;
				}
				else if (a.lastPlayTimeStamp < b.lastPlayTimeStamp)
				{
					return 1;
				}
				else
				{
					if ((a.PlaysApp(app)) && (!b.PlaysApp(app)))
					{
						return -1;
					}
					else if ((!a.PlaysApp(app)) && (b.PlaysApp(app)))
					{
						return 1;
					}
					return 0;

				}
			});
		}
	}

	/// <summary>
	/// Variants 0 and 1 both sort by install likelihood. Variants 3 and 4 differ only in which
	/// group leads a 20% app-user head, 5 uses an even split and 6 sorts by last play time. Any
	/// other value leaves the list as passed in.
	/// </summary>
	public static void SortForSpeedSeed(ref List<Friend> friends)
	{
		int var = EosManager.Instance.GetExperimentVariantAsInt("tt_customfbmfs_sorting_gifting");
		switch (var)
		{
			case 0:
				{
					SortFriendsOnLiklihoodToInstall(ref friends);
                }
				break;
			case 1:
				{
					SortFriendsOnLiklihoodToInstall(ref friends);
				}
				break;
			case 2:
				{
					SortFriendsOnLiklihoodToRetain(ref friends);
				}
				break;
			case 3:
				{
					SortFriendsWithRatio(ref friends, 0.2f, false);                                                          
                }
				break;
			case 4:
				{
					SortFriendsWithRatio(ref friends, 0.2f, true);
				}
				break;
			case 5:
				{
					SortFriendsWithRatio(ref friends, 0.5f, true);
				}
				break;
			case 6:
				{
					SortFriendsOnLapserStatus(ref friends);
				}
				break;
		}

	}

	/// <summary>
	/// Same dispatch as SortForSpeedSeed, but every branch tests app use with PlaysApp for one
	/// fixed app code instead of isAppUser, and there is no variant 6.
	/// </summary>
	public static void SortForInstallInvite(ref List<Friend> friends)
	{
		int var = EosManager.Instance.GetExperimentVariantAsInt("tt_customfbmfs_sorting_invite_friends");
		switch (var)
		{
			case 0:
				{
					SortFriendsOnLiklihoodToInstall(ref friends,WellezoApps.AppCode.TropicThunder);
                }
				break;
			case 1:
				{
					SortFriendsOnLiklihoodToInstall(ref friends, WellezoApps.AppCode.TropicThunder);
				}
				break;
			case 2:
				{
					SortFriendsOnLiklihoodToRetain(ref friends, WellezoApps.AppCode.TropicThunder);
				}
				break;
			case 3:
				{
					SortFriendsWithRatio(ref friends, 0.2f, false, WellezoApps.AppCode.TropicThunder);                                                          
                }
				break;
			case 4:
				{
					SortFriendsWithRatio(ref friends, 0.2f, true, WellezoApps.AppCode.TropicThunder);
				}
				break;
			case 5:
				{
					SortFriendsWithRatio(ref friends, 0.5f, true, WellezoApps.AppCode.TropicThunder);
				}
				break;
		}

	}

	/// <summary>
	/// Mirrors SortForSpeedSeed under its own variant key; passing Unknown explicitly keeps
	/// isAppUser as the app-user test throughout.
	/// </summary>
	public static void SortForAllianceInvite(ref List<Friend> friends)
	{
		int var = EosManager.Instance.GetExperimentVariantAsInt("tt_customfbmfs_sorting_invite_coop");
		switch (var)
		{
			case 0:
				{
					SortFriendsOnLiklihoodToInstall(ref friends);
                }
				break;
			case 1:
				{
					SortFriendsOnLiklihoodToInstall(ref friends);
				}
				break;
			case 2:
				{
					SortFriendsOnLiklihoodToRetain(ref friends, WellezoApps.AppCode.Unknown);
				}
				break;
			case 3:
				{
					SortFriendsWithRatio(ref friends, 0.2f, false, WellezoApps.AppCode.Unknown);                                                          
                }
				break;
			case 4:
				{
					SortFriendsWithRatio(ref friends, 0.2f, true, WellezoApps.AppCode.Unknown);
				}
				break;
			case 5:
				{
					SortFriendsWithRatio(ref friends, 0.5f, true, WellezoApps.AppCode.Unknown);
				}
				break;
			case 6:
				{
					SortFriendsOnLapserStatus(ref friends);
				}
				break;
		}

	}

	/// <summary>
	/// Matches the signature of the one-argument entry points such as SortForSpeedSeed, so a caller
	/// can hold any of them as an interchangeable sort.
	/// </summary>
	public delegate void CustomSortDelegate(ref List<Friend> friends);
}
