/*
 * Absorbs the impact on landing and, when the run state flagged a ramp jump, moves the 'FX ground'
 * sprite to the bike, restarts its 'Jump' sheet and keeps it under the bike at y = 0.01 until the
 * sprite's last frame.
 */
using UnityEngine;

public class StateLanding : State<BikeMove>
{
    private BikeMove bike;
    private GameObject fx;
    private Sprite sprite;

    private void HandleSpriteOnLastFrame(Sprite sender)
    {
        // Unsubscribing and clearing fx here stops update from moving the effect after it has
        // played once.
        sender.OnLastFrame -= HandleSpriteOnLastFrame;
        fx = null;
        sprite = null;
    }

    BikeMove.ConfigCorrection config = new BikeMove.ConfigCorrection(true,false,true,0.0f);

    public StateLanding() {}
    
    public override void enter() 
    {
        StateMachine<BikeMove> sm = m_machine;
        sm.m_target.amortir_reception();

        // The flag is cleared here so one ramp jump plays the effect and impact sound once;
        // landing while still on a ramp skips both.
        if( sm.m_target.f_need_ground_fx && !sm.m_target.f_tremplin )
        {
            fx = GameObject.Find("FX ground");
            sm.m_target.f_need_ground_fx = false;
            sm.m_target.sound.play(sm.m_target.sound.m_groundImpact);
        }
        else
        {
            fx=null;
        }

        if(fx!=null)
        {
            SpriteLibrary lib = fx.GetComponent<SpriteLibrary>();
            sprite = fx.GetComponentInChildren<Sprite>();
            sprite.SpriteSheet = lib.GetSpriteSheet("Jump");
            sprite.CurrentFrame = 0;
            sprite.OnLastFrame+=HandleSpriteOnLastFrame;
            Vector3 place = m_machine.m_target.m_transform.position;
            place.y = 0.01f;
            fx.transform.position = place;
        }
        
    }

    public override void update()
    {
        m_machine.m_target.correction( config );
        if( fx != null )
        {
            Vector3 place = m_machine.m_target.m_transform.position;
            place.y = 0.01f;
            fx.transform.position = place;
        }
    }

    public override void exit() {}
}
