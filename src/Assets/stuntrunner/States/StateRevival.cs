/*
 * On enter, reads the account's revival count, capped by allowed_revivals (99999 in the editor,
 * otherwise 1 per instance). With none, the game ends and returns to the menu. Otherwise the game
 * pauses and asks; Yes spends one revival, swaps the bike back through the falling state and
 * repositions it, while No ends the game.
 */
using UnityEngine;

public class StateRevival : State<BikeMove>
{
	int allowed_revivals = Application.isEditor ? 99999 : 1;
	public StateRevival()
	{
		
	}
		
	public override void enter()
	{
		// Example: the account holds 3 and the cap is 1, so 1 is offered; after one use the cap is
		// 0 and the next fall ends the game.
		int num_revivals = Mathf.Min(allowed_revivals, Game.Instance.m_account.get_counter("revival"));
		if(num_revivals==0)
		{
		    m_machine.m_target.endgame(true);
			Game.Instance.GameMode=EGameMode.menu;
		}
		else
		{
            m_machine.m_target.ThroughCollisions=true;
            Game.Instance.Pause = true;
		    UIDialog.Instance.ShowMessage("Do you want to use a revival?", "Yes", "No", (ret)=>
			{
		        Game.Instance.Pause = false;
				if(ret==UIDialog.RetButton.Left)
				{
					allowed_revivals -= 1; Game.Instance.m_account.dec_counter("revival");
					revival_bike();
                    set_revival_pos();
                    Game.Instance.cb_achievement_on_use_power();
                    Game.Instance.cb_mission_use();
                }
				else
				{
	                m_machine.m_target.ThroughCollisions=false;
				    m_machine.m_target.endgame(true);
					Game.Instance.GameMode=EGameMode.menu;
				}
			});
		}
		
	}
	protected void revival_bike()
	{
		// Relies on the state registered as "falling" to hide the ragdolls and show the combined
		// bike.
		var s = m_machine.get_state<StateFalling>("falling");
		s.revival();
		m_machine.m_target.sound.play(m_machine.m_target.sound.m_revival);
	}

	protected void set_revival_pos()
	{
		var r = m_machine.m_target.rigidbody;
		var v = m_machine.m_target;
		r.MoveRotation(Quaternion.Euler(0f, 90, 0f));
		v.reset_euler();
		v.stunt_coins=0;
		v.played_stunts.Clear();
		v.f_wheel_collision=false;
		v.f_body_collision=false;
		Vector3 pos = r.position;
		// Restarts 5 units ahead, at y = 1 on the z = 0 plane, facing yaw 90 with all velocity
		// cleared.
		pos.x += 5f;
		pos.y = 1f;
		pos.z = 0f;
		r.MovePosition(pos);
		r.velocity = Vector3.zero; // remove residual forces
		r.angularVelocity = Vector3.zero;
		v.RunMode=BikeMove.RunningMode.revival;

	}
}
