/*
 * On enter, revives at once without StateRevival's counter check or dialog.
 */
using UnityEngine;

public class StateRevivalTuto : StateRevival
{
	public StateRevivalTuto()
	{
		
	}

	public override void enter()
	{
		revival_bike();
        set_revival_pos();
	}
}
