/*
 * Delegate type taking an invite card and a button's Transform.
 */
using UnityEngine;

public delegate void AllianceV2ReportInviteHandler(AllianceV2InviteCard sender, Transform buttonTransform);
