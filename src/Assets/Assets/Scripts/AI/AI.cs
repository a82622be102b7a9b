/*
 * Picks the computer's move by alpha-beta search over square int grids, where 1 marks the first
 * player's pieces, -1 the second player's and 0 an empty cell. RandomTop wraps the given grid in a
 * Board, scores every child move with AlphabetaScore, keeps the best few and returns one of them
 * at random. Board.GetChildren yields moves lazily, each on a grid cloned from Pool, and those
 * grids go back through Pool.Return once they are scored or dropped. A position's score is the sum
 * of its cells, so a higher score favours the first player.
 */
using Assets.Assets.Scripts;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Assets.Scripts.AI
{
	public class ABPruning
	{
		readonly int m_size;
		/// <summary>
		/// Plies searched below each candidate move, so the total look-ahead is one more than this.
		/// </summary>
		readonly int m_depth;
		private readonly System.Random m_random = new System.Random();

		public ABPruning(int size, int depth)
		{
			m_size = size;
			m_depth = depth;
		}

		/// <summary>
		/// Minimax with alpha-beta cutoffs: side 1 takes the highest child score and side -1 the
		/// lowest. Once b &lt;= a, the remaining siblings cannot change the result. Because
		/// GetChildren is lazy, breaking out of the loop also means those siblings are never
		/// cloned. A side with no moves returns Int32.MinValue or Int32.MaxValue unchanged.
		/// </summary>
		private int AlphabetaScore(Board board, int depth, int a, int b, bool maximizingPlayer)
		{
			// Leaves and finished games score as the plain cell sum; for example, 12 cells of 1
			// and 9 of -1 score 3.
			if (depth == 0 || board.IsTerminal)
			{
				return board.Score;
			}
			int bestScore;
			if (maximizingPlayer)  // Me
			{
				bestScore = Int32.MinValue;
				foreach (var move in board.GetChildren(1))
				{
					try
					{
						var score = AlphabetaScore(move.Board, depth - 1, a, b, false);
						if (bestScore < score)
						{
							bestScore = score;
						}
						a = Math.Max(a, bestScore);
						if (b <= a)
						{
							break;
						}
					}
					finally
					{
						// Runs on the cutoff break too, so each scored child's grid goes back to
						// the pool.
						Pool.Return(move.Board.Cells);
					}
				}
			}
			else  // Opponent
			{
				bestScore = Int32.MaxValue;

				foreach (var move in board.GetChildren(-1))
				{
					try
					{
						var score = AlphabetaScore(move.Board, depth - 1, a, b, true);
						if (bestScore > score)
						{
							bestScore = score;
						}
						b = Math.Min(b, bestScore);
						if (b <= a)
						{
							break;
						}
					}
					finally
					{
						Pool.Return(move.Board.Cells);
					}
				}
			}
			return bestScore;
		}

		/// <summary>
		/// The caller's grid is wrapped without cloning and stays the caller's. When
		/// maximizingPlayer is false, which is the default, the moves with the lowest scores are
		/// kept. Returns null when that side has no legal move.
		/// </summary>
		public Move RandomTop(int[,] cells, bool maximizingPlayer = false)
		{
			Board board = new Board(cells);

			var results = new Move[m_size];
			var children = board.GetChildren(maximizingPlayer ? 1 : -1);
			foreach (var move in children)
			{
				var score = AlphabetaScore(move.Board, m_depth, Int32.MinValue, Int32.MaxValue, !maximizingPlayer);
				move.Score = score;
				int index;
				if (maximizingPlayer)
				{
					// Empty slots fill first. Once all are full, the kept move with the lowest
					// search score is the one that may be replaced.
					index = this.GetLowest(results);

					if (results[index] == null)
					{
						results[index] = move;
					}
					else if (results[index].Score < score)
					{
						Pool.Return(results[index].Board.Cells);
						results[index] = move;
					}
				}
				else
				{
					// Empty slots fill first; after that, a lower-scoring move replaces the
					// highest kept one. For example, with kept scores 2, 5 and 4, a new move
					// scoring 3 replaces the 5.
					index = this.GetHighest(results);

					if (results[index] == null)
					{
						results[index] = move;
					}
					else if (results[index].Score > score)
					{
						Pool.Return(results[index].Board.Cells);
						results[index] = move;
					}
				}
			}

			results = results.Where(x => x != null).ToArray();
			if (results.Length == 0)
			{
				return null;
			}

			var indexChosen = m_random.Next(results.Length);
			var chosen = results[indexChosen];
			// Only the chosen move's grid stays out of the pool, and the caller receives it along
			// with the move.
			foreach (var result in results)
			{
				if (result != chosen)
				{
					Pool.Return(result.Board.Cells);
				}
			}
			return chosen;
		}

		/// <summary>
		/// Returns the first null slot, or else the index of the smallest search score.
		/// </summary>
		int GetLowest(Move[] results)
		{
			int lowestScore = Int32.MaxValue;
			int lowestIndex = 0;
			for (int i = 0; i < results.Length; i++)
			{
				if (results[i] == null)
				{
					return i;
				}

				if (results[i].Score < lowestScore)
				{
					lowestScore = results[i].Score;
					lowestIndex = i;
				}
			}

			return lowestIndex;
		}

		int GetHighest(Move[] results)
		{
			int highestScore = Int32.MinValue + 1;
			int highestIndex = 0;
			for (int i = 0; i < results.Length; i++)
			{
				if (results[i] == null)
				{
					return i;
				}

				if (results[i].Score > highestScore)
				{
					highestScore = results[i].Score;
					highestIndex = i;
				}
			}

			return highestIndex;
		}
	}

	class Board
	{

		public int[,] Cells;
		private int? m_score = null;

		public Board(int[,] cells)
		{
			this.Cells = cells;
		}
		public Board(Board board)
		{
			Cells = Pool.GetClone(board.Cells);
		}

		/// <summary>
		/// Every pair of one of the player's pieces and an empty cell within Chebyshev distance 2
		/// is a move. One target reached from two pieces therefore gives two moves.
		/// </summary>
		public IEnumerable<Move> GetChildren(int player) // 1 Me, -1 You
		{
			List<Vector2> playerCells = new List<Vector2>();
			List<Vector2> emptyCells = new List<Vector2>();

			var sizeX = Cells.GetUpperBound(0) + 1;
			var sizeY = Cells.GetUpperBound(1) + 1;
			for (int i = 0; i < sizeX; i++)
			{
				for (int j = 0; j < sizeY; j++)
				{
					if (Cells[i, j] == player)
					{
						playerCells.Add(new Vector2(i, j));
					}
					else if (Cells[i, j] == 0)
					{
						emptyCells.Add(new Vector2(i, j));
					}
				}
			}

			foreach (var cell1 in playerCells)
			{
				foreach (var cell2 in emptyCells)
				{
					var distance = Distance(cell1, cell2);
					if (distance <= 2)
					{
						yield return new Move
						{
							Board = CreateBoard(player, cell1, cell2, distance),
							From = cell1,
							To = cell2,
						};
					}
				}
			}
		}

		/// <summary>
		/// Distance 1 copies the piece; distance 2 also empties the source. Every occupied cell in
		/// the 3x3 block around the target then becomes the player's, clamped at the edges: a
		/// target at (0,3) on a 7x7 grid checks x 0..1 and y 2..4.
		/// </summary>
		private Board CreateBoard(int player, Vector2 playerCell, Vector2 emptyCell, int distance)
		{
			var newBoard = new Board(this);
			newBoard.Cells[(int)emptyCell.x, (int)emptyCell.y] = player;
			if (distance == 2)
			{
				newBoard.Cells[(int)playerCell.x, (int)playerCell.y] = 0;
			}

			int xStart = (int)Math.Max(0, emptyCell.x - 1);
			int xEnd = (int)Math.Min(emptyCell.x + 1, Cells.GetUpperBound(0));
			int yStart = (int)Math.Max(0, emptyCell.y - 1);
			int yEnd = (int)Math.Min(emptyCell.y + 1, Cells.GetUpperBound(1));
			for (int i = xStart; i <= xEnd; i++)
			{
				for (int j = yStart; j <= yEnd; j++)
				{
					if (newBoard.Cells[i, j] != 0)
					{
						newBoard.Cells[i, j] = player;
					}
				}
			}

			return newBoard;
		}

		/// <summary>
		/// Cached on first read and never cleared, so Cells must not change after Score has been
		/// read.
		/// </summary>
		public int Score
		{
			get
			{
				if (!m_score.HasValue)
				{
					var score = 0;
					foreach (var cell in Cells)
					{
						score += cell;
					}
					m_score = score;
				}

				return m_score.Value;
			}
		}

		public bool IsTerminal
		{
			get
			{
				var meCount = 0;
				var opponentCount = 0;
				var emptyCount = 0;

				foreach (var cell in Cells)
				{
					if (cell < 0)
					{
						opponentCount++;
					}
					else if (cell > 0)
					{
						meCount++;
					}
					else
					{
						emptyCount++;
					}
				}

				return meCount == 0 || opponentCount == 0 || emptyCount == 0;
			}
		}

		private int Distance(Vector2 cell1, Vector2 cell2)
		{
			int xDistance = (int)Math.Abs(cell1.x - cell2.x);
			int yDistance = (int)Math.Abs(cell1.y - cell2.y);

			return Math.Max(xDistance, yDistance);
		}
	}

	public class Move
	{
		internal Board Board;
		internal int Score;
		public Vector2 From;
		public Vector2 To;
	}
}
