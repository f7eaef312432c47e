/*
 * Runs a balance trick: enter awards the 'Manual' coins, zeroes spin, freezes yaw and adds a pitch
 * impulse, then update advances private phases from takeoff to fin, adding twist-scaled pitch
 * torque while balancing, and sets f_finished so the machine returns to run. exit restores angular
 * drag and clears the constraints.
 */
using UnityEngine;

public class StateManual : State<BikeMove>
{
    public AnimationState anim;
    public float initial_torque;
    public float control_torque;
    public float scoretime;

    public bool f_finished;

    #region Counter stuff
    private enum estate { takeoff=0, fadein=1, equilibre=2, fadeout=3, fin=4 }
    private BikeMove bike;
    private Rigidbody body;
    private AnimFader fader;
    private float angulardrag;
    private estate mystate;
    #endregion

    BikeMove.ConfigCorrection config = new BikeMove.ConfigCorrection(true,false,false,0.0f);

    public StateManual() {}
    
    public override void enter() 
    {
        bike = m_machine.m_target;
        bike.stunt_coins += Game.Instance.CoinsForFigure("Manual");
        bike.played_stunts.Add("Manual");

        body = bike.m_body;
        mystate = estate.takeoff;
        f_finished=false;
        scoretime = 0f;
        fader = bike.anim_controller.Fade(anim);

        body.angularVelocity = Vector3.zero;
        body.constraints = RigidbodyConstraints.FreezeRotationY;
        body.AddRelativeTorque( new Vector3(initial_torque,0,0), ForceMode.Impulse );
        // The drag is saved before the equilibre phase raises it to 5, so exit can put it back.
        angulardrag = body.angularDrag;

        // Pauses the fader when it reaches sustain so the pose holds; the fadein phase waits for
        // that pause.
        fader.OnEnterState+=(AnimFader.estate efrom, AnimFader.estate eto) =>
        {
            if( eto == AnimFader.estate.sustain )
            {
                if(fader!=null)
                    fader.Paused=true;
            }
        };
    }

    public override void update()
    {
        switch(mystate)
        {
            case estate.takeoff:{
                // Takeoff ends as soon as either contact flag drops.
                if( !bike.f_contact_ar || !bike.f_contact_av )
                {
                    mystate = estate.fadein;
                }
                break;
            }
            case estate.fadein:{
                if(fader.Paused)
                {
                    mystate = estate.equilibre;
                
                    body.angularDrag = 5f;
                }
                break;
            }
            case estate.equilibre:{
                // scoretime grows only while balancing, by the frame time of each update.
                body.AddRelativeTorque( new Vector3(control_torque*bike.twist,0,0) );
                scoretime += Time.deltaTime;
                // Regaining both contacts unpauses the fader so the animation can fade out;
                // fadeout then waits for it to go idle.
                if( bike.f_contact_av && bike.f_contact_ar )
                {
                    mystate = estate.fadeout;
                    fader.Paused = false;
                }
                break;
            }
            case estate.fadeout:{
                if( fader.state == AnimFader.estate.idle )
                {
                    mystate = estate.fin;
                }
                break;
            }
            case estate.fin:{
                f_finished = true;
                break;
            }
            
        }
        bike.correction(config);
    }

    public override void exit()
    {
        body.angularDrag = angulardrag;
        // Constraints are set to None rather than to the value held before enter.
        body.constraints = RigidbodyConstraints.None;
        bike.anim_controller.Remove(fader);
        fader = null;
    }
}
