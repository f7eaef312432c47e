/*
 * Plays a one-shot jump animation for bunny hop and bar spin: enter awards and records the
 * animation's coins, pushes the body up with m_jumpPulse and fades the animation in, update flags
 * completion once the fader goes idle, and exit removes the fader.
 */
using UnityEngine;

public class StateBunnySpin : State<BikeMove>
{
    public AnimationState anim;
    public bool f_anim_finished;
    private AnimFader fader;
    private Rigidbody body;
    private BikeMove bike;

    BikeMove.ConfigCorrection config = new BikeMove.ConfigCorrection(true,false,true,0.0f);

    public StateBunnySpin() {}
    
    public override void enter() 
    {
        bike = m_machine.m_target;
        bike.stunt_coins += Game.Instance.CoinsForFigure(anim.name);
        bike.played_stunts.Add(anim.name);
        body = bike.m_body;
        config.cap_consigne = body.rotation.eulerAngles.y - 90f;
        f_anim_finished = false;

        fader = bike.anim_controller.Fade(anim);
        body.AddForce( Vector3.up*m_machine.m_target.m_jumpPulse , ForceMode.Impulse );

        bike.sound.play(bike.sound.m_jump);

        // A state name containing 'spin' reports 'ground shake'; bunny hop reports 'jump'.
        if( m_name.Contains("spin") )
            bike.raise_move_change("ground shake");
        else
            bike.raise_move_change("jump");
    }

    public override void update()
    {
        f_anim_finished = (fader.state==AnimFader.estate.idle);
        bike.correction(config);
    }

    public override void exit()
    {
        bike.anim_controller.Remove(fader);
        fader = null;
    }
}
