using System;

namespace PocketTimeCard
{
	/// <summary>
	/// Resized copies of string arrays; the old values are kept as far as they fit.
	/// </summary>
	public class ArrayFunctions
	{
		public static string[,] AddRow(string[,] sArray, int iRows)
		{
			int iColumns = sArray.GetLength(1);
			string[,] sResult = new string[iRows, iColumns];
			for (int i = 0; i < Math.Min(iRows, sArray.GetLength(0)); i++)
				for (int j = 0; j < iColumns; j++)
					sResult[i, j] = sArray[i, j];
			return sResult;
		}

		public static string[] ReDimOneDimensionalStringArray(string[] sArray, int iLength)
		{
			string[] sResult = new string[iLength];
			Array.Copy(sArray, sResult, Math.Min(iLength, sArray.Length));
			return sResult;
		}
	}
}
