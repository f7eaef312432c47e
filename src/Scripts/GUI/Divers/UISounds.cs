/*
 * Keeps the first instance of a sound player alive across scene loads and destroys any later ones.
 * play looks up the inspector-assigned sound for a Snd value and plays its clip at its volume on
 * the attached AudioSource. Setting a new clip replaces anything already playing there.
 */
using UnityEngine;

public class UISounds : MonoBehaviour {

    public enum Snd { clic, open, close, money, fail, success }
    private static Weak<UISounds> s_instance;
    public static UISounds Instance { get { return s_instance; } }

    private UserSound[] m_snd = new UserSound[6];

    public UserSound m_clic;
    public UserSound m_open;
    public UserSound m_close;
    public UserSound m_money;
    public UserSound m_fail;
    public UserSound m_success;

    public void play(Snd snd)
    {
        UserSound my_snd = m_snd[(int)snd];
        if(audio != null && my_snd != null && my_snd.clip != null)
        {
            audio.clip = my_snd.clip;
            audio.volume = my_snd.volume;
            audio.Play();            
        }
    }

    void Awake()
    {
        if(Instance == null)
        {
            s_instance = this;
            DontDestroyOnLoad(gameObject); // will persist accross scenes
        } else
        {
            Destroy(gameObject); // destroy every new instance
        }

        // This order must match the Snd enum, because play indexes the array by the enum's integer
        // value.
        m_snd[0] = m_clic;
        m_snd[1] = m_open;
        m_snd[2] = m_close;
        m_snd[3] = m_money;
        m_snd[4] = m_fail;
        m_snd[5] = m_success;
    }    
}
