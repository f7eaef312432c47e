/*
 * Keeps the bike riding: each update drives it toward target_speed, steers it toward its current
 * track's depth, bleeds sideways velocity, feeds speed to animation and trail, and flags ramps for
 * landing.
 */
using UnityEngine;

public class StateRun : State<BikeMove>
{
    private BikeMove bike;
    private Rigidbody body;

    BikeMove.ConfigCorrection config = new BikeMove.ConfigCorrection(true,false,true,0.0f);

    public StateRun() {}
    
    public override void enter() 
    {
        bike = m_machine.m_target;
        body = bike.m_body;
        bike.f_prev_track = false;
        bike.f_next_track = false;
        bike.amortir_reception();
        bike.f_need_ground_fx = false;
        bike.trail_follows = true;
        bike.TrailVisible = true;
        bike.sound.f_roulement = true;
    }

    public override void update() 
    {
        // réglages

        float minspeed = bike.anim_controller.m_speedLow/3.6f;
        // Dividing by 3.6 converts the km/h settings into m/s to compare with velocity.x.
        float limspeed = bike.anim_controller.m_speedHigh/3.6f;
        float cruispeed = bike.target_speed/3.6f;
        float curspeed = body.velocity.x;
        
        // trail
        
        float trail_alpha = Mathf.Clamp01(curspeed/10.0f);
        
        if( minspeed >= cruispeed )
            minspeed = cruispeed - 0.1f;
        // Guarded above so the divisor is at least 0.1. With cruise 10 m/s and min 5 m/s, 7.5 m/s
        // gives 0.5 and 10 or more gives 0; the rate scales a forward acceleration of up to 20.
        float currate = Mathf.Clamp01((cruispeed-curspeed)/(cruispeed-minspeed));

        // routage des prochains rails

        if( bike.f_next_track )
        {
            bike.idtrack++;
            bike.sound.play(bike.sound.m_changeTrack);
            bike.raise_move_change("rail up");
        }
        if(bike.f_prev_track)
        {
            bike.idtrack--;
            bike.sound.play(bike.sound.m_changeTrack);
            bike.raise_move_change("rail dn");
        }
        bike.idtrack = Mathf.Clamp(bike.idtrack,0,bike.track_depths.Length-1);
        float deptrack = bike.track_depths[bike.idtrack];
        float deptrackdiff = deptrack - body.position.z;
        // A depth gap of 2 gives 1.5, clamped to 1, so the heading target is -30 degrees; a gap of
        // -0.4 gives 9.
        float deptrackrate = Mathf.Clamp(deptrackdiff*0.75f,-1.0f,1.0f);
        config.cap_consigne = deptrackrate * -30.0f;
        if( bike.correction( config ) )
        	currate=0.1f;

        // anti translationnel : glissade sur le sol et amplification des à-coups

        Vector3 projvel = Vector3.Project(body.velocity,bike.m_transform.right);
        // Removes a tenth of the velocity along the bike's right axis each update.
        body.AddForce(projvel*-0.1f,ForceMode.VelocityChange);

        // vitesse

        body.AddRelativeForce(currate*20.0f*Vector3.forward,ForceMode.Acceleration);

        // machine à états d'animation

        bike.anim_controller.Speed = curspeed;

        // The ramp sound plays only on the first ramp update; the flag set here then blocks it
        // until landing clears it.
        if( bike.f_tremplin )
        {
            if(!bike.f_need_ground_fx)
                bike.sound.play(bike.sound.m_runTremplin);
            bike.f_need_ground_fx = true;
        }

        bike.trail_alpha = trail_alpha;
    }

    public override void exit()
    {
        bike.anim_controller.Speed = 0;
        bike.trail_follows = false;
        bike.TrailVisible = false;
        bike.sound.f_roulement = false;
    }
}
