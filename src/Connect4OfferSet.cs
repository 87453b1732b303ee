/*
 * Holds a board's offers in proto order together with index lines of a square grid, built once
 * from the offer count. CheckForConnect4s runs after each hand-in: it records newly full lines,
 * marks their offers Complete, reveals jackpots once the rest of the board is done, and recomputes
 * which offers are hot. Saved data keeps each offer's state and hidden flag plus the bonus end
 * time. Restoring rebuilds the solved lines from offers that are already Complete.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// A Connect 4 board: its offers laid out in a square, row by row. A row, column or diagonal of
/// handed-in offers is a Connect 4; a Connect 4 made before the fast-finish time runs out earns
/// the set's bonus.
/// </summary>
public class Connect4OfferSet
{
	public static event Action<Connect4OfferSet> Connect4Solved;

	private readonly ProtoConnect4OfferSet _data;
	private readonly List<int[]> _lines = new List<int[]>();
	private readonly List<int[]> _solvedLines = new List<int[]>();

	public List<Connect4Offer> Offers { get; private set; }
	public long FastFinishBonusEndTime { get; private set; }

	public Connect4OfferSet(ProtoConnect4OfferSet data, long startTime)
	{
		_data = data;
		Offers = new List<Connect4Offer>();
		if (data.offers != null)
		{
			foreach (ProtoConnect4Offer offer in data.offers)
			{
				Connect4Offer model = new Connect4Offer(offer);
				model.Hidden = offer.isJackpot;
				Offers.Add(model);
			}
		}
		// The bonus window counts from the startTime passed in: a start of 1000 and 600 seconds
		// ends at 1600.
		FastFinishBonusEndTime = startTime + data.fastFinishTimeSeconds;
		BuildLines();
		UpdateHotOffers();
	}

	public string Id
	{
		get { return _data.id; }
	}

	public int NumConnect4s
	{
		get { return _solvedLines.Count; }
	}

	public bool IsFinished
	{
		get { return Offers.TrueForAll(o => o.IsDone || o.State == Connect4OfferState.Disabled); }
	}

	private void BuildLines()
	{
		// Lines exist only for a perfect square of at least 4 offers; 9 offers give size 3, while
		// 8 or 3 offers leave _lines empty, so nothing is ever solved or hot.
		int size = (int)Math.Round(Math.Sqrt(Offers.Count));
		if (size < 2 || size * size != Offers.Count)
		{
			return;
		}
		int[] diagonal = new int[size];
		int[] antiDiagonal = new int[size];
		for (int i = 0; i < size; i++)
		{
			int[] row = new int[size];
			int[] column = new int[size];
			for (int j = 0; j < size; j++)
			{
				// For size 3 and i = 1 the row is 3,4,5 and the column 1,4,7.
				row[j] = i * size + j;
				column[j] = j * size + i;
			}
			_lines.Add(row);
			_lines.Add(column);
			// For size 3 the diagonal is 0,4,8 and the anti-diagonal 2,4,6, making 2 * size + 2 =
			// 8 lines.
			diagonal[i] = i * size + i;
			antiDiagonal[i] = i * size + (size - 1 - i);
		}
		_lines.Add(diagonal);
		_lines.Add(antiDiagonal);
	}

	/// <summary>
	/// After an offer is handed in: completes every newly filled line, and tells how many lines
	/// were solved by it (0 when none).
	/// </summary>
	public int CheckForConnect4s()
	{
		int solved = 0;
		foreach (int[] line in _lines)
		{
			// Contains compares array references, which works because the same arrays from _lines
			// are stored. IsDone covers both Fulfilled and Complete, so offers completed by one
			// line still count toward a line crossing it.
			if (_solvedLines.Contains(line) || !Array.TrueForAll(line, i => Offers[i].IsDone))
			{
				continue;
			}
			_solvedLines.Add(line);
			solved++;
			foreach (int i in line)
			{
				Offers[i].ShowWinFX = true;
				Offers[i].State = Connect4OfferState.Complete;
			}
		}
		if (solved > 0 && Connect4Solved != null)
		{
			Connect4Solved(this);
		}
		// Jackpots are revealed only once every offer is either done or a jackpot.
		if (Offers.TrueForAll(o => o.IsDone || o.IsJackpot))
		{
			foreach (Connect4Offer offer in Offers)
			{
				offer.Hidden = false;
			}
		}
		UpdateHotOffers();
		return solved;
	}

	public bool IsFastFinishBonusActive
	{
		get { return SVTime.CurrentUnix() < FastFinishBonusEndTime; }
	}

	public int FastFinishBonus
	{
		get { return _data.fastFinishBonus; }
	}

	private void UpdateHotOffers()
	{
		bool[] hot = new bool[Offers.Count];
		foreach (int[] line in _lines)
		{
			int open = -1;
			int openCount = 0;
			foreach (int i in line)
			{
				if (!Offers[i].IsDone)
				{
					open = i;
					openCount++;
				}
			}
			// Exactly one open offer in a line makes that offer hot; an offer may be hot through
			// several lines.
			if (openCount == 1)
			{
				hot[open] = true;
			}
		}
		for (int i = 0; i < Offers.Count; i++)
		{
			Offers[i].IsHot = hot[i];
		}
	}

	public BlobSaveDictionary GetBlobDataToSave()
	{
		BlobSaveList offers = new BlobSaveList();
		foreach (Connect4Offer offer in Offers)
		{
			offers.Add(offer.GetBlobDataToSave());
		}
		BlobSaveDictionary data = new BlobSaveDictionary();
		data.Add("id", Id);
		data.Add("ffend", FastFinishBonusEndTime);
		data.Add("offers", offers);
		return data;
	}

	public void RestoreFromBlobData(Dictionary<string, object> data)
	{
		// Offers beyond the saved list keep the state they were built with.
		FastFinishBonusEndTime = data.GetOrDefault("ffend", FastFinishBonusEndTime);
		List<object> offers = data.GetOrDefault<List<object>>("offers", null);
		if (offers != null)
		{
			for (int i = 0; i < offers.Count && i < Offers.Count; i++)
			{
				Offers[i].RestoreFromBlobData(offers[i] as Dictionary<string, object>);
			}
		}
		// The manager calls this on a freshly built set, so _solvedLines starts empty here.
		foreach (int[] line in _lines)
		{
			if (Array.TrueForAll(line, i => Offers[i].State == Connect4OfferState.Complete))
			{
				_solvedLines.Add(line);
			}
		}
		UpdateHotOffers();
	}
}
