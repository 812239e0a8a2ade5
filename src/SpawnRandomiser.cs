/*
 * Chooses a random spawn point on a grid over the XZ plane, avoiding cells flagged in cellsTaken.
 * findRandomSpawnPoint fills that list on first use, recomputes cell sizes, draws a cell, lets
 * checkEmpty walk past taken ones, then returns the cell's corner plus the offsets.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnRandomiser :MonoBehaviour {
	
	public float gridWidth = 300;
	public float gridHeight = 300;
	public int cellDivisionsX = 10;
	public int cellDivisionsY = 10;
	public List<bool> cellsTaken = new List<bool>();


	public float offsetX = 0;
	public float offsetY = 0;

	private float cellSizeX = 0;
	private float cellSizeY = 0;
	private float divX = 0;
	private float divY = 0;

	public void resetValues()
	{
		cellsTaken = new List<bool>();
		
		int maxNum= cellDivisionsX * cellDivisionsY;
		for(int i = 0; i < maxNum; i++)
		{
			cellsTaken.Add (false);
		}
	}

	public Vector3 findRandomSpawnPoint () {
		if(cellsTaken.Count == 0)
			resetValues();
			
		
		//force recalc
		divX = cellDivisionsX;
		divY = cellDivisionsY;
		cellSizeX = gridWidth/divX;
		cellSizeY = gridHeight/divY;


		int maxNum= cellDivisionsX * cellDivisionsY;
		int randCell = (int)(Random.value * maxNum);
		randCell = checkEmpty (randCell, maxNum);
		

		// With 10x10 cells over 300 units, cell 37 gives x 7 and y 3, so the point is (210, 0, 90)
		// before offsets.
		int x = randCell % cellDivisionsX;
		int y = Mathf.FloorToInt(randCell / cellDivisionsX);

		Vector3 returnPos = new Vector3(x * cellSizeX,0, y * cellSizeY);
		returnPos += new Vector3(offsetX,0,offsetY);
		
		return returnPos;
	}
	
	
	/// <summary>
	/// Steps 13 cells at a time with wrap-around: with 100 cells, 95 moves to 8.
	/// </summary>
	private int checkEmpty(int inVal, int maxVal)
	{
		int cell = inVal;
		//keep looping cells untill we find an empty one
		while(cellsTaken[cell])
		{
			//go to next row/col index
			cell += 13;
			//wrap back to the start of the grid
			if(cell >= maxVal)
				cell -= maxVal;
		}
		
		return cell;
	}
	
}
