/*
 * While airborne, each update runs the shared heading correction and adds a pitch torque of
 * m_airTorque times the player's twist input.
 */
using UnityEngine;

public class StateFly : State<BikeMove>
{
    private Rigidbody body;
    private BikeMove bike;

    BikeMove.ConfigCorrection config = new BikeMove.ConfigCorrection(true,false,true,0.0f);

    public StateFly() {}
    
    public override void enter() 
    {
        bike = m_machine.m_target;
        body = bike.m_body;
    }

    public override void update()
    {
        Vector3 torque = Vector3.zero;

        torque.x = bike.m_airTorque * bike.twist;
        bike.correction(config);

        body.AddRelativeTorque(torque);
    }

    public override void exit() {}
}
