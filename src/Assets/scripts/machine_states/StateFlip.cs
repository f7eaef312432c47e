/*
 * Drives a front or back flip: enter gives a pitch impulse and starts the animation, update adds
 * pitch torque scaled by twist and sums the rotation since the last update, and exit turns that
 * sum into whole turns for coins and the stunt log.
 */
using UnityEngine;

public class StateFlip : State<BikeMove>
{
    public AnimationState anim;
    public float initial_torque;
    public float aircontrol_torque;

    #region Counter stuff
    private BikeMove bike;
    private Rigidbody body;
    private AnimFader fader;
    private Quaternion qmem;
    private float angle;
    public int tours;
    #endregion

    BikeMove.ConfigCorrection config = new BikeMove.ConfigCorrection(true,false,true,0.0f);

    public StateFlip() {}
    
    public override void enter() 
    {
        
        bike = m_machine.m_target;
        body = bike.m_body;

        fader = m_machine.m_target.anim_controller.Fade(anim);
        anim.speed = 2.0f;

        body.AddRelativeTorque( new Vector3(initial_torque,0,0), ForceMode.Impulse);

        qmem = body.rotation;
        angle = 0.0f;

        m_machine.m_target.sound.play(m_machine.m_target.sound.m_airStunt);
        m_machine.m_target.sound.Clamor();

        bike.raise_move_change("rotate");
    }

    public override void update()
    {
        bike.correction(config);
        body.AddRelativeTorque( new Vector3(aircontrol_torque*bike.twist,0,0) );

        // Quaternion.Angle is unsigned and at most 180 degrees per step, so angle holds total
        // rotation, not net pitch.
        angle += Quaternion.Angle(qmem,body.rotation);
        qmem = body.rotation;
    }

    public override void exit()
    {
        string idAnimation = initial_torque<0.0f?"BackFlip":"FrontFlip";
        // Adding 45 counts a nearly complete turn: 320 degrees gives floor(365/360) = 1 turn, 300
        // gives 0, 700 gives 2.
        tours = Mathf.FloorToInt( ( Mathf.Abs(angle) + 45 ) / 360.0f );
        
        bike.stunt_coins += (uint)tours*Game.Instance.CoinsForFigure(idAnimation);
        
        for(int i=0; i<tours;i++)
        {
            m_machine.m_target.played_stunts.Add(idAnimation);
        }
        m_machine.m_target.anim_controller.Remove(fader);
        fader = null;
        Debug.Log(string.Format("{0}: {1} tour(s)",m_name,tours));
    }
}
