/*
 * Counts recent ground contacts in a 50-slot history. colided shifts in a 1, while test counts the
 * ones and shifts in a 0 on its 2nd call and every 20th after, so old contacts fall off.
 */
using UnityEngine;

public class GroundSensor 
{
	private static int num = 50;
	private float[] colPoints = new float[num];
	private int shiftCountdown = 2;
	public void init() 
	{
		for(int i=0;i<num;i++) {
			colPoints[i] = 0;
		}
	}
	public void colided() 
	{
		for(int i=num-1;i>0;i--) {
			colPoints[i] = colPoints[i-1];
		}
		colPoints[0] = 1;
	}
	
	public int test() {
		int count_ = 0;
		for(int i=0;i<num;i++) {
			if(colPoints[i] == 1) {
				count_ = count_ + 1;
			}
		}
		shiftCountdown--;
		if(shiftCountdown == 0) {
			shiftCountdown = 20;
			for(int i=num-1;i>0;i--) {
				colPoints[i] = colPoints[i-1];
			}
			colPoints[0] = 0;
		}
		return count_;	
	}
		

}
