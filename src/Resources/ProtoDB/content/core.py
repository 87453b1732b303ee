"""The core part's content records (see make_protodb.py for how to write them)."""

STRINGS = {
    # Co-ops and their knights (AllianceManager, AllianceKnightsManager): the level a player joins
    # from, what founding one costs (soft currency), how many members and edicts one holds, how many
    # knights a farm keeps, and the seconds between knight requests and of a knight's visit.
    "AllianceEligibilityLevel": "1",
    "AllianceCreationCost": "100",
    "MaximumMembersPerAlliance": "30",
    "AllianceMaxEdicts": "3",
    "MaxKnightsAllowed": "3",
    "KnightRequestInterval": "3600",
    "KnightVisitDuration": "14400",
    # The ad SDK's environment (WatchToEarnZade, set up when the player authenticates).
    "ZadeEnvironment": "production",
}

RECORDS = []
