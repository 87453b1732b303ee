/*
 * Delegate type taking a sender, an AllianceInfo and a button's Transform.
 */
using UnityEngine;

public delegate void AllianceV2ReportAllianceHandler(object sender, AllianceInfo alliance, Transform buttonTransform);
