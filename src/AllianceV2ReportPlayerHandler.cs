/*
 * Delegate type taking a player card and a button's Transform.
 */
using UnityEngine;

public delegate void AllianceV2ReportPlayerHandler(AllianceV2CommonPlayerCard sender, Transform buttonTransform);
