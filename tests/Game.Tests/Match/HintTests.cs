using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests.Match
{
	/// <summary>After a duel a hint is shown, three per match.</summary>
	public class HintTests
	{
		[Fact]
		public void AfterADuelAHintedPathMakesACombo_AndTheFourthHintIsNotShown()
		{
			string save = TestGame.NewSaveFolder();
			StandInEngine.LogToConsole = false;
			using (GameHost host = TestGame.BootOnMap(save, unlockedMap: 2))
			{
				UnityEngine.Random.seed = 7;
				MatchPlay.KickOff(host);
				HintManager hints = HintManager.Instance;
				MatchPlay.Drag(host, MatchPlay.Chain(6, c => c != OrbColor.White));
				Assert.True(MatchPlay.Turned(host), MatchPlay.Errors());
				host.RunSeconds(3f);
				Assert.True(hints.IsHintVisible);
				Assert.True(hints.LayerHints.transform.childCount >= 3);
				// The path: a start cell and steps to side neighbours on the board, no cell twice.
				FieldInfo moves = typeof(HintManager).GetField("_finalBestMoves", BindingFlags.NonPublic | BindingFlags.Instance);
				int row = (int)typeof(HintManager).GetField("_finalStartingRow", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(hints);
				int column = (int)typeof(HintManager).GetField("_finalStartingColumn", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(hints);
				OrbColor[,] board = new OrbColor[6, 7];
				foreach (Orb orb in OrbsManager.Instance.Board)
				{
					board[orb.CurrentRow, orb.CurrentColumn] = orb.Color;
				}
				var seen = new HashSet<int> { row * 7 + column };
				foreach (HintMove move in (List<HintMove>)moves.GetValue(hints))
				{
					Assert.Equal(1, System.Math.Abs(move.DestinationRow - row) + System.Math.Abs(move.DestinationColumn - column));
					Assert.True(seen.Add(move.DestinationRow * 7 + move.DestinationColumn));
					// The held orb is dragged along, swapping places with each orb it passes.
					OrbColor held = board[row, column];
					board[row, column] = board[move.DestinationRow, move.DestinationColumn];
					board[move.DestinationRow, move.DestinationColumn] = held;
					row = move.DestinationRow;
					column = move.DestinationColumn;
				}
				// Dragged so, the board holds three in a row or column of one colour.
				bool combo = false;
				for (int r = 0; r < 6; r++)
				{
					for (int c = 0; c < 7; c++)
					{
						combo |= c < 5 && board[r, c] == board[r, c + 1] && board[r, c] == board[r, c + 2];
						combo |= r < 4 && board[r, c] == board[r + 1, c] && board[r, c] == board[r + 2, c];
					}
				}
				Assert.True(combo);
				// The player asks for hints until three are used in the match; then none is shown.
				int ended = 0;
				hints.CallbackOnEndOfAvailableHints = () => ended++;
				while (hints.HintsAvailable > 0)
				{
					hints.RemoveHint();
					GameManager.Instance.ShowHint();
					host.RunSeconds(3f);
					Assert.True(hints.IsHintVisible);
				}
				hints.RemoveHint();
				GameManager.Instance.ShowHint();
				host.RunSeconds(3f);
				Assert.False(hints.IsHintVisible);
				Assert.Equal(0, hints.LayerHints.transform.childCount);
				Assert.True(ended > 0);
				Assert.Equal("", MatchPlay.Errors());
			}
			StandInEngine.LogToConsole = true;
			Directory.Delete(save, true);
		}
	}
}
