/*
 * Builds and lays out the board. Awake creates the grid of Cell objects, Update sizes them to fit
 * each frame, DisableAll locks them at game end, and ToArray converts owners into the AI's grid of
 * 1, -1 and 0. Map.instance.cells is the board state that other scripts read and change.
 */
using Assets.Assets.Scripts;
using System;
using UnityEngine;
using UnityEngine.UI;

public class Map : MonoBehaviour
{
    public static Map instance;

    public GameObject cellPrefab;
    public Sprite[] playersSprites;
    public Sprite emptySprite;

    [HideInInspector]
    public Cell[,] cells;
    GridLayoutGroup m_gridLayout;
    RectTransform m_transform;
    int m_boardSize;

    void Awake()
    {
        instance = this;
        m_boardSize = GameMode.GetBoardSize();

        m_gridLayout = GetComponent<GridLayoutGroup>();
        m_transform = GetComponent<RectTransform>();
        m_gridLayout.constraintCount = m_boardSize;

        // Cells are stored as cells[x, y] with Location (x, y), while Index counts row by row. So
        // the cell at x 2, y 1 on a 7x7 board has Index 9.
        cells = new Cell[m_boardSize, m_boardSize];
        int index = 0;
        for (int i = 0; i < m_boardSize; i++)
        {
            for (int j = 0; j < m_boardSize; j++)
            {
                GameObject go = Instantiate(cellPrefab, transform);
                go.transform.localScale = Vector3.one;

                Cell cell = go.GetComponent<Cell>();
                cell.Index = index++;
                cell.Location = new Vector2(j, i);
                cell.owner = Int32.MaxValue;
                cells[j, i] = cell;
            }
        }


        // Each player starts with a single cell, in opposite corners.
        cells[0, 0].owner = 0;
        cells[m_boardSize - 1, m_boardSize - 1].owner = 1;
    }

    /// <summary>
    /// Fits square cells to the rect height in landscape, or to its width otherwise. A 630-unit
    /// height on a 7-wide board gives 90-unit cells.
    /// </summary>
    void Update()
    {
        var isLandscape = Screen.width > Screen.height;
        var maxSize = isLandscape ? m_transform.rect.height : m_transform.rect.width;

        var size = maxSize / m_boardSize;
        m_gridLayout.cellSize = new Vector2(size, size);
        m_gridLayout.spacing = Vector2.zero;
    }

    public void DisableAll()
    {
        Cell cell;
        var cells = Map.instance.cells;
        var sizeX = cells.GetLength(0);
        var sizeY = cells.GetLength(1);
        for (int x = 0; x < sizeX; x++)
        {
            for (int y = 0; y < sizeY; y++)
            {
                cell = cells[x, y];
                var button = cell.GetComponent<Button>();
                button.interactable = false;
            }
        }
    }

    /// <summary>
    /// Uses a pooled grid that may hold old values, so every entry is written. The caller must hand
    /// it back with Pool.Return, as AIPlay does.
    /// </summary>
    public int[,] ToArray()
    {
        int[,] result = Pool.Get(m_boardSize);
        for (var col = 0; col < m_boardSize; col++)
        {
            for (var row = 0; row < m_boardSize; row++)
            {
                if (cells[row, col].owner == 0)
                {
                    result[row, col] = 1;
                }
                else if (cells[row, col].owner == 1)
                {
                    result[row, col] = -1;
                }
                else
                {
                    result[row, col] = 0;
                }
            }
        }

        return result;
    }
}
