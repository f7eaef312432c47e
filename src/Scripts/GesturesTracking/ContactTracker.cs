/*
 * Tracks one touch contact. Each position sample goes to a Derivee, whose velocity is passed on to
 * a PasseBas. Pos is the latest raw position and Speed is pb's output. first must be called before
 * next.
 */
using UnityEngine;
using Filtres;

public class ContactTracker
{
    private PasseBas pb = new PasseBas();
    private Derivee dev = new Derivee();

    public ContactTracker()
    {
        pb.f_for_ui = true;
        dev.f_for_ui = true;
    }

    public void first(Vector2 p)
    {
        dev.reset(p);
        pb.reset(dev.output);        
    }

    public void next(Vector2 p)
    {
        dev.set(p);
        pb.set(dev.output);
    }
	
	public void update()
    {
        
	}

    public Vector2 Pos { get { return dev.input; }}
    public Vector2 Speed { get { return pb.output; } }
}
