// The game's servers keep their own copy of the content that the game ships. Once the startup has
// loaded it, the host hands the in-memory server stand-ins of stubs/ what they hold of it: the
// cruise ship functions get the cruises of the content, each with the storable goods its orders ask
// for and the excursion timing of the content's settings; the leaderboard service gets the periods
// of the content's server leaderboards.
using System.Collections.Generic;
using System.Linq;
using Wellezo.Zdk.Services.Common;

static class GameServers
{
    public static void Configure()
    {
        string[] goods = SVProtoDatabase.GetDataByType<ProtoInventoryItem>(true).Values
            .Where(item => item.showInStorage).Select(item => item.id).OrderBy(id => id).ToArray();
        foreach (ProtoCruiseShip cruise in SVProtoDatabase.GetDataByType<ProtoCruiseShip>(true).Values)
        {
            CruiseShips.Schedule(new CruiseShips.Cruise
            {
                Id = cruise.id, ThemeId = cruise.themeId, StartTimestamp = cruise.startTimestamp,
                DurationSeconds = cruise.durationSeconds, Excursions = cruise.numExcursion,
                OrderCooldownSeconds = cruise.orderCooldownSeconds, TrashCooldownSeconds = cruise.trashCooldownSeconds,
                ExcursionSeconds = SVProtoDatabase.GetSettingOrDefault("CruiseShipExcursionPeriodSeconds", 0),
                ExcursionCooldownSeconds = SVProtoDatabase.GetSettingOrDefault("CruiseShipExcursionCooldownSeconds", 0),
                Items = goods,
            });
        }
        foreach (ProtoRealLeaderboard board in SVProtoDatabase.GetDataByType<ProtoRealLeaderboard>(true).Values)
        {
            Leaderboards.Schedule(board.leaderboardServerKey, board.startDateTimestamp, board.periodSeconds);
        }
    }
}
