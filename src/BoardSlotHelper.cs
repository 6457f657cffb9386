/*
 * Value type pairing a board row and column with an orb color, printable for logs.
 */
using System;
using UnityEngine;

public struct BoardSlotHelper
{
	public Int32 Row;
	public Int32 Column;
	public OrbColor Color;

	public override String ToString()
	{
		return String.Format("Row = {0} Column = {1} Color = {2}", Row, Column, Color);
	}
}
