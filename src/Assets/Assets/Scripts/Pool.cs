/*
 * Recycles square int grids so the AI search does not allocate a new array for every board. Each
 * Pool is a stack for one edge length, and GetPool maps a size to the matching static pool or to
 * an extra pool created on first use. Get and GetClone pop a recycled grid when one exists, and
 * Return pushes a grid back.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Assets.Scripts
{
	public class Pool
	{
		public static Pool Small = new Pool(7);
		/// <summary>
		/// Small and Medium share size 7. GetPool checks Small first, so it resolves 7 to Small and
		/// never returns Medium.
		/// </summary>
		public static Pool Medium = new Pool(7);
		public static Pool Large = new Pool(9);
		private static List<Pool> s_otherPools = new List<Pool>();

		readonly int m_size;

		Stack<int[,]> items = new Stack<int[,]>();
		private Pool(int size)
		{
			m_size = size;
		}

		public static Pool GetPool(int size)
		{
			if (size == Pool.Small.m_size)
			{
				return Pool.Small;
			}
			else if (size == Pool.Medium.m_size)
			{
				return Pool.Medium;
			}
			else if (size == Pool.Large.m_size)
			{
				return Pool.Large;
			}
			else
			{
				var otherPool = s_otherPools.FirstOrDefault(p => p.m_size == size);
				if (otherPool == null)
				{
					otherPool = new Pool(size);
					s_otherPools.Add(otherPool);
				}
				return otherPool;
			}
		}

		public int[,] Get()
		{
			if (this.items.Count > 0)
			{
				return this.items.Pop();
			}
			
			return new int[m_size, m_size];
		}

		/// <summary>
		/// A popped grid keeps its old contents, so callers must overwrite every cell, as
		/// Map.ToArray does.
		/// </summary>
		public static int[,] Get(int size)
		{
			var pool = GetPool(size);
			int[,] item;
			if (pool.items.Count > 0)
			{
				item = pool.items.Pop();
			}
			else
			{
				item = new int[size, size];
			}

			return item;
		}

		public static int[,] GetClone(int[,] existing)
		{
			var size = existing.GetUpperBound(0) + 1;
			var pool = GetPool(size);

			int[,] newItem;
			if (pool.items.Count > 0)
			{
				newItem = pool.items.Pop();
			}
			else
			{
				newItem = new int[size, size];
			}

			for (var row = 0; row < size; row++)
			{
				for (var col = 0; col < size; col++)
				{
					newItem[row, col] = existing[row, col];
				}
			}

			return newItem;
		}

		/// <summary>
		/// There is no cap: every returned grid is kept until it is reused.
		/// </summary>
		public static void Return(int[,] existing)
		{
			var size = existing.GetUpperBound(0) + 1;
			var pool = GetPool(size);
			pool.items.Push(existing);
		}
	}
}
