/*
 * Plays a random air stunt that fits the jump: compute_duration predicts the time left before the
 * body reaches y = 0 under gravity, and enter keeps only the bike's air_stunts whose playback time
 * is under 1.1 times that, picks one, awards its coins and fades it in. update flags completion
 * when the fader goes idle while applying correction and twist pitch torque. The d_ fields and
 * debug methods draw the predicted parabola with Debug.DrawLine.
 */
using System.Collections.Generic;
using UnityEngine;

public class StateStunt : State<BikeMove>
{
    public AnimationState anim;
    public bool f_anim_finished;
    private AnimFader fader;

    private BikeMove bike;
    private Rigidbody body;

    Vector3 d_pos0;
    Vector3 d_speed0;
    float d_t0;
    float d_duration;

    BikeMove.ConfigCorrection config = new BikeMove.ConfigCorrection(true,false,true,0.0f);

    public StateStunt() {}
    
    void register_debug()
    {
        d_t0 = Time.time;
        d_pos0 = body.position;
        d_speed0 = body.velocity;
        d_duration = compute_duration();
    }

    Vector3 m( float t )
    {
        // Ballistic position t seconds after the snapshot: p0 + v0 t + ½ g t².
        return d_pos0 + d_speed0*t + t*t*0.5f*Physics.gravity;
    }

    void debug_duration()
    {
        Vector3 p = body.position;
        Vector3 n = body.position;
        register_debug();

        // Steps by 5% of the predicted duration up to 105%, drawing each segment for 10 seconds.
        for( float t = 0.0f; t <= d_duration*1.05f; t+= 0.05f * d_duration )
        {
            p = n;
            n = m(t);
            
            Debug.DrawLine( p, n, Color.cyan , 10.0f );
        }
    }

    void debug_pos()
    {
        float t = Time.fixedTime;
        if( t < d_t0 || t > d_t0+d_duration )
            return;

        Vector3 n = m(t-d_t0);
        
        Debug.DrawLine( n-Vector3.forward, n+Vector3.forward, Color.green );
        Debug.DrawLine( n-Vector3.up, n+Vector3.up, Color.green );
        Debug.DrawLine( n-Vector3.right, n+Vector3.right, Color.green );
    }

    float compute_duration()
    {
        float y0 = body.position.y;
        float v0 = body.velocity.y;
        
        float g = -Physics.gravity.y;
        // Solves y0 + v0 t - ½ g t² = 0. With y0 = 5, v0 = 0 and g = 9.81, x ≈ 9.9, dur1 ≈ -1.01
        // and dur2 ≈ 1.01, so the positive root is returned.
        float x = Mathf.Sqrt( v0*v0 + 2.0f*g*y0 );

        float dur1 = (v0 - x)/g;
        float dur2 = (v0 + x)/g;

        if( dur1 > 0 )
            return dur1;
        else return dur2;
    }

    public override void enter() 
    {
        f_anim_finished = false;
        bike = m_machine.m_target;
        body = bike.m_body;
        float myduration = compute_duration();

        List<string> candidats = bike.air_stunts.FindAll( (string an) =>
        {
            float lan = m_machine.m_target.animation[an].speed;
            // Playback time is clip length over speed: a 2 s clip at speed 1.5 lasts about 1.33 s.
            float duan = m_machine.m_target.animation[an].length/lan;
            return (duan < myduration*1.1f);
        });

        // With no fitting stunt the fader stays null and f_anim_finished is set, so update returns
        // at once and the machine goes back to fly.
        if( candidats.Count == 0 )
        {
            Debug.LogWarning("stunt: pas de figure possible pour ce saut");
            f_anim_finished = true;
            return;
        }

        int randomindex = Game.Instance.random(candidats.Count);
        string identifier = candidats[randomindex];

        bike.stunt_coins += Game.Instance.CoinsForFigure(identifier);
        bike.played_stunts.Add(identifier);
        

        anim = m_machine.m_target.animation[identifier];

        fader = m_machine.m_target.anim_controller.Fade(anim);

        m_machine.m_target.sound.play(m_machine.m_target.sound.m_airStunt);
        m_machine.m_target.sound.Clamor();
        
        bike.raise_move_change("air shake");
    }

    public override void update()
    {
        if( f_anim_finished )
            return;
        if( fader.state == AnimFader.estate.idle ) 
            f_anim_finished = true;
        
	// réduit la vibration en trouvant la bonne orientation
        bike.correction(config);
        body.AddRelativeTorque( new Vector3( m_machine.m_target.m_airTorque*m_machine.m_target.twist, 0, 0 ) );
    }

    public override void exit()
    {
        f_anim_finished = true;
        m_machine.m_target.anim_controller.Remove(fader);
        
        anim = null;
        fader = null;
    }
}
