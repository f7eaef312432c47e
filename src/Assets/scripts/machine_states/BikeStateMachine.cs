/*
 * Builds the movement state machine for a BikeMove: it registers named states for riding, jumps,
 * flips, manuals, flight, landing, falling and revival, copies each state's animation and torque
 * settings from the bike, then links the states with transitions guarded by static condition
 * delegates. Those conditions read the bike's contact, input and ramp flags or a completion flag
 * set by the state itself, and several transitions carry a rate_stunt action. The 'bar spin' and
 * 'stunt' states and their transitions exist only in tutorial mode or when the account marker or
 * the bike's air stunt list allows them. Construction ends by entering 'run'.
 */
using System;
using UnityEngine;

public class BikeStateMachine : StateMachine<BikeMove>
{
    /// <summary>
    /// Gives an empty string while no state is current, so callers can show or compare it without a
    /// null check.
    /// </summary>
    public string CurrentStateName
    {
        get { return m_state != null ? m_state.m_name : string.Empty; }
    }

    #region routage
    static Transit<StateRun,BikeMove>.ConditionDelegate routage_runfly = 
        (BikeMove bike,StateMachine<BikeMove> machine, StateRun state) => 
    {
        return !(bike.f_contact_av || bike.f_contact_ar);
    };

    /// <summary>
    /// The run tricks (bunny hop, manual, bar spin) are all blocked while f_tremplin is set, so a
    /// trick input on a ramp keeps the bike in run.
    /// </summary>
    static Transit<StateRun,BikeMove>.ConditionDelegate routage_run_bunnyhop = 
        (BikeMove bike,StateMachine<BikeMove> machine, StateRun state) => 
    {
        return bike.f_jump && !bike.f_tremplin;
    };

    static Transit<StateRun,BikeMove>.ConditionDelegate routage_run_manual = 
        (BikeMove bike,StateMachine<BikeMove> machine, StateRun state) => 
    {
        return bike.f_roll_left && !bike.f_tremplin;
    };

    static Transit<StateRun,BikeMove>.ConditionDelegate routage_run_barspin = 
        (BikeMove bike,StateMachine<BikeMove> machine, StateRun state) => 
    {
        return bike.f_shake && !bike.f_tremplin;
    };

    /// <summary>
    /// Bar spin and bunny hop both use StateBunnySpin and hand back to run when the state reports
    /// its animation finished.
    /// </summary>
    static Transit<StateBunnySpin,BikeMove>.ConditionDelegate routage_barspin_run = 
        (BikeMove target, StateMachine<BikeMove> machine, StateBunnySpin state) => 
    {
        return state.f_anim_finished;
    };
    
    /// <summary>
    /// Passed as the transition action wherever a trick ends: leaving bar spin, a manual or a nose
    /// manual, or going from landing into run or manual.
    /// </summary>
    static Action<BikeMove> action_barspin_run = (bike) => bike.rate_stunt();

    /// <summary>
    /// Any single contact flag ends the flight, while landing needs both flags to reach run and
    /// neither to return to fly, so landing persists while only one is set.
    /// </summary>
    static Transit<StateFly,BikeMove>.ConditionDelegate routage_flyland =
        (BikeMove target, StateMachine<BikeMove> machine, StateFly state) => 
    {
        return target.f_contact_av || target.f_contact_ar;
    };

    static Transit<StateFly,BikeMove>.ConditionDelegate routage_flyfrontflip =
        (BikeMove target, StateMachine<BikeMove> machine, StateFly state) => 
    {
        // Flips require f_shake to be clear, so shake input never starts a flip; it starts a stunt
        // when that transition is registered.
        return target.f_roll_right && !target.f_shake;
    };

    static Transit<StateFly,BikeMove>.ConditionDelegate routage_flybackflip =
        (BikeMove target, StateMachine<BikeMove> machine, StateFly state) => 
    {
        return target.f_roll_left && !target.f_shake;
    };

    static Transit<StateFly,BikeMove>.ConditionDelegate routage_airshake =
        (BikeMove target, StateMachine<BikeMove> machine, StateFly state) => 
    {
        return target.f_shake;
    };

    /// <summary>
    /// Stunt returns to fly when its animation ends, which StateStunt.enter also signals at once
    /// when no animation fits the jump, or goes to landing on any contact.
    /// </summary>
    static Transit<StateStunt,BikeMove>.ConditionDelegate routage_shakefly =
        (BikeMove target, StateMachine<BikeMove> machine, StateStunt state) => 
    {
        return state.f_anim_finished;
    };

    static Transit<StateStunt,BikeMove>.ConditionDelegate routage_shakeland =
        (BikeMove target, StateMachine<BikeMove> machine, StateStunt state) => 
    {
        return target.f_contact_av || target.f_contact_ar;
    };
    
    static Action<BikeMove> action_landingmanual = (bike) => bike.rate_stunt();

    static Transit<StateLanding,BikeMove>.ConditionDelegate routage_landingrun =
        (BikeMove target, StateMachine<BikeMove> machine, StateLanding state) => 
    {
        // Both contact flags are needed before landing gives way to run; the manual transition
        // from landing asks only for f_contact_ar and a nose-up pitch.
        return target.f_contact_av && target.f_contact_ar;
    };

    static Action<BikeMove> action_landingrun = (bike) => bike.rate_stunt();

    static Transit<StateLanding,BikeMove>.ConditionDelegate routage_landingfly =
        (BikeMove target, StateMachine<BikeMove> machine, StateLanding state) => 
    {
        return !target.f_contact_av && !target.f_contact_ar;
    };

    static Transit<StateFlip,BikeMove>.ConditionDelegate routage_frontflip_land =
        (BikeMove target, StateMachine<BikeMove> machine, StateFlip state) => 
    {
        return target.f_contact_av || target.f_contact_ar;
    };

    static Transit<StateFlip,BikeMove>.ConditionDelegate routage_backflip_land =
        (BikeMove target, StateMachine<BikeMove> machine, StateFlip state) => 
    {
        return target.f_contact_av || target.f_contact_ar;
    };

    static Transit<StateBunnySpin,BikeMove>.ConditionDelegate routage_bunny_run =
        (BikeMove target, StateMachine<BikeMove> machine, StateBunnySpin state) => 
    {
        return state.f_anim_finished;
    };

    static Transit<StateManual,BikeMove>.ConditionDelegate routage_manual_run =
        (BikeMove target, StateMachine<BikeMove> machine, StateManual state) => 
    {
        return state.f_finished;
    };
    
    static Action<BikeMove> action_manual_run = (bike) => bike.rate_stunt();

    static Transit<StateManual,BikeMove>.ConditionDelegate routage_nosemanual_run =
        (BikeMove target, StateMachine<BikeMove> machine, StateManual state) => 
    {
        return state.f_finished;
    };
    
    static Action<BikeMove> action_nosemanual_run = (bike) => bike.rate_stunt();

    static Transit<StateRevival,BikeMove>.ConditionDelegate routage_revival =
        null;
    
    static Transit<StateFalling,BikeMove>.ConditionDelegate routage_falling_revival =
        (BikeMove target, StateMachine<BikeMove> machine, StateFalling state) => 
    {
        return state.f_anim_finished;
    };
    
    #endregion

    public BikeStateMachine(BikeMove bm) : base(bm)
    {
        // Tutorial mode turns the stunt and bar spin features on regardless of the bike's stunt
        // list or the account marker.
        bool is_tuto = (Game.Instance.GameMode == EGameMode.tutorial);
        bool has_stunts = is_tuto || bm.air_stunts.Count != 0;
        // 'manual' and 'nose manual' share the StateManual class, as the two flips share
        // StateFlip; they differ only by the animation and torque values assigned below.
        Add("run",new StateRun());
        Add("manual",new StateManual());
        Add("nose manual",new StateManual()); 
        Add("front flip",new StateFlip());
        Add("back flip",new StateFlip());
        Add("fly",new StateFly());
        Add("bunny hop",new StateBunnySpin());
        Add("landing",new StateLanding());
        Add("falling",new StateFalling());
        if (is_tuto) {
            Add("revival",new StateRevivalTuto());
        } else {
            Add("revival",new StateRevival());
        }
        if( has_stunts )
        {
            Add("stunt",new StateStunt());
        }
        get_state<StateBunnySpin>("bunny hop").anim = m_target.animation["BunnyUp"];
        get_state<StateBunnySpin>("bunny hop").anim.speed = 1.5f;
        // The same condition guards the bar spin transitions further down, so the state and its
        // transitions are added together.
        if(is_tuto || Game.Instance.m_account.test_marker("barspin"))
        {
            StateBunnySpin st = new StateBunnySpin();
            Add("bar spin",st);
            st.anim = m_target.animation["BarSpin"];
            st.anim.speed = 1.5f;
        }
        StateFlip frontflip = get_state<StateFlip>("front flip");
        frontflip.anim = m_target.animation["FrontFlip"];
        frontflip.initial_torque = bm.m_frontFlipPulse;
        frontflip.aircontrol_torque = bm.m_flipControl;
        StateFlip backflip = get_state<StateFlip>("back flip");
        backflip.anim = m_target.animation["BackFlip"];
        // The back flip pulse is negated, and StateFlip.exit picks its coin identifier from this
        // sign: a negative initial_torque counts as BackFlip, any other value as FrontFlip.
        backflip.initial_torque = -bm.m_flipPulse;
        backflip.aircontrol_torque = bm.m_flipControl;
        StateManual manual = get_state<StateManual>("manual");
        manual.anim = m_target.animation["Manual"];
        // Manual and nose manual get the same pulse magnitude with opposite signs, so they pitch
        // the bike in opposite directions about its local x axis.
        manual.initial_torque = -bm.m_manualTorquePulse;
        manual.control_torque = bm.m_manualTorque;
        StateManual nosemanual = get_state<StateManual>("nose manual");
        nosemanual.anim = m_target.animation["NoseManual"];
        nosemanual.initial_torque = bm.m_manualTorquePulse;
        nosemanual.control_torque = bm.m_manualTorque;

        StateFalling falling = get_state<StateFalling>("falling");
        falling.anim = m_target.animation["FallManual"];
        falling.prepare_les_chutes(m_target.m_FallingBike,m_target.m_FallingGuy);
        
        // Declared as a local lambda rather than a static field because it reads the instance
        // field m_target. It needs f_contact_ar and a pitch Euler x strictly between 180 and 300;
        // since Unity reports Euler angles in 0..360, a pitch of -90 (reported 270) passes while
        // 10 or 320 fails.
        Transit<StateLanding,BikeMove>.ConditionDelegate routage_landingmanual =
            (BikeMove target, StateMachine<BikeMove> machine, StateLanding state) => 
        {
            if( !target.f_contact_ar ) 
                return false;

            float euleraz = m_target.m_transform.eulerAngles.x;
            return euleraz < 300 && euleraz > 180;
        };

        Transition<StateRun>("run","fly",routage_runfly,null);
        Transition<StateRun>("run","bunny hop",routage_run_bunnyhop,null);
        Transition<StateRun>("run","manual",routage_run_manual,null);
        if( is_tuto || Game.Instance.m_account.test_marker("barspin") )
        {
            Transition<StateRun>("run","bar spin",routage_run_barspin,null);
            Transition<StateBunnySpin>("bar spin","run",routage_barspin_run,action_barspin_run);
        }
        Transition<StateFly>("fly","landing",routage_flyland,null);
        Transition<StateFly>("fly","front flip",routage_flyfrontflip,null);
        Transition<StateFly>("fly","back flip",routage_flybackflip,null);
        if( has_stunts )
        {
            Transition<StateFly>("fly","stunt",routage_airshake,null);
            Transition<StateStunt>("stunt","fly",routage_shakefly,null);
            Transition<StateStunt>("stunt","landing",routage_shakeland,null);
        }
        Transition<StateLanding>("landing","manual",routage_landingmanual,action_landingmanual);
        Transition<StateLanding>("landing","run",routage_landingrun,action_landingrun);
        Transition<StateLanding>("landing","fly",routage_landingfly,null);
        Transition<StateFlip>("front flip","landing",routage_frontflip_land,null);
        Transition<StateFlip>("back flip","landing",routage_backflip_land,null);
        Transition<StateBunnySpin>("bunny hop","run",routage_bunny_run,null);
        Transition<StateManual>("manual","run",routage_manual_run,action_manual_run);
        Transition<StateManual>("nose manual","run",routage_nosemanual_run,action_nosemanual_run);
        Transition<StateRevival>("revival","fly",routage_revival,null);
        Transition<StateFalling>("falling","revival",routage_falling_revival,null);


        go("run");
    }
}
