using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Five columns of three cells. A spin rolls every column down its strip and stops them one after
/// another at a random place, about two seconds in all, then raises OnSpinStoped.
/// </summary>
public class Reel : MonoBehaviour
{
	/// <summary>
	/// 15 cells, column by column, top row first.
	/// </summary>
	public Symbol[] Symbols;
	/// <summary>
	/// Each column's strip of icon types; a column shows three strip places from its position down.
	/// </summary>
	public int[][] Strips;

	public event Action OnSpinStoped;

	/// <summary>
	/// The row, 0 top to 2 bottom, of each reel for paylines 1..20; line 1 is the middle row.
	/// </summary>
	private static readonly string[] Paylines =
	{
		"11111", "00000", "22222", "01210", "21012", "00100", "22122", "12221", "10001", "10101",
		"12121", "01010", "21212", "11011", "11211", "01110", "21112", "02020", "20202", "02220"
	};

	private readonly int[] _positions = new int[5];

	void Start ()
	{
		for (var column = 0; column < 5; column++)
		{
			ShowColumn(column);
		}
	}

	public void StartSpin ()
	{
		StartCoroutine(Spin());
	}

	private IEnumerator Spin ()
	{
		var stops = Strips.Select(strip => Random.Range(0, strip.Length)).ToArray();
		// Every 0.1 s the rolling columns move one place; column c stops at step 12 + 2c.
		for (var step = 1; step <= 20; step++)
		{
			yield return new WaitForSeconds(0.1f);
			for (var column = 0; column < 5; column++)
			{
				if (step < 12 + 2 * column)
				{
					_positions[column] = (_positions[column] + Strips[column].Length - 1) % Strips[column].Length;
					ShowColumn(column);
				}
				else if (step == 12 + 2 * column)
				{
					_positions[column] = stops[column];
					ShowColumn(column);
				}
			}
		}
		if (OnSpinStoped != null)
		{
			OnSpinStoped();
		}
	}

	private void ShowColumn (int column)
	{
		var strip = Strips[column];
		for (var row = 0; row < 3; row++)
		{
			var symbol = Symbols[column * 3 + row];
			symbol.IconType = strip[(_positions[column] + row) % strip.Length];
			symbol.Idle();
		}
	}

	public List<List<Symbol>> GetLines ()
	{
		return Paylines.Select(line => line.Select((row, column) => Symbols[column * 3 + row - '0']).ToList()).ToList();
	}

	public List<Symbol> BonusSymbols ()
	{
		return Symbols.Where(symbol => symbol.IconType == 12).ToList();
	}
}
