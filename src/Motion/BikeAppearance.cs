/*
 * Swaps bike and rider textures on shared materials from enum choices, and maps appearances to and
 * from string codes. The enum's integer value indexes both prefix and pcodes, so their order must
 * follow the enum. Wipe models write material set 1, and the tasty, nuggets and classic models
 * write set 2.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BikeAppearance : MonoBehaviour
{
  public EBikeAppearance	  m_Appearence;
  public Material			  m_Opaque1;
  public Material			  m_Transparent1;
  public Material			  m_Wheel1;
  public Material			  m_Opaque2;
  public Material			  m_Transparent2;
  public Material			  m_Wheel2;
  public Texture2D[]		  m_Textures;
  public EBikerBody			  m_BikerBody;
  public Material			  m_BodyMaterial;
  public Texture2D[]		  m_BodyTextures;
  
  EBikeAppearance m_current_appearence;
  EBikerBody	  m_current_body = EBikerBody.not_defined;

  static string[] prefix = { "BikeWipe3", "BikeWipe5", "BikeWipe7", 
  "Subsin_Tasty","Subsin_Nuggets","Subsin_Klassik" };
  static string[] pcodes = { "wipe3", "wipe5", "wipe7",
  "subsin tasty","subsin nukets","subsin klassik","not applicable","not defined" };

  public EBikeAppearance Appearance {
	get { return m_current_appearence; }
	set {
	  // Values outside the six models change no material but are still stored, which makes ModelId
	  // return -1.
	  switch(value) {
	  	case EBikeAppearance.wipe3: 
	  	case EBikeAppearance.wipe5: 
	  	case EBikeAppearance.wipe7: 
		m_Opaque1.mainTexture = tex(value,false);
		m_Transparent1.mainTexture = m_Opaque1.mainTexture;
		m_Wheel1.mainTexture = tex(value,true);
		break;
	  case EBikeAppearance.tasty:
	  case EBikeAppearance.nuggets:
	  case EBikeAppearance.classic:
		m_Opaque2.mainTexture = tex(value,false);
		m_Transparent2.mainTexture = m_Opaque2.mainTexture;
		m_Wheel2.mainTexture = tex(value,true);
		break;
	  }
	  m_current_appearence = value;
	}
  }
	
  public int ModelId {
	get {
	  switch(m_current_appearence) {
	  	case EBikeAppearance.wipe3: 
	  	case EBikeAppearance.wipe5: 
	  	case EBikeAppearance.wipe7: 
		return 0;
	  	case EBikeAppearance.tasty: 
	  	case EBikeAppearance.nuggets: 
	  	case EBikeAppearance.classic: 
		return 1;
	  default: return -1;
	  }
	}
  }
  
  Texture2D tex(EBikeAppearance model, bool wheel)
  {
  	// For index 0 and wheel false, the name searched for is BikeWipe3_Cadre; the first texture
  	// with exactly that name is returned.
  	string name = prefix[(int)model] + (wheel ? "_Wheel" : "_Cadre");
  			
	foreach(Texture2D texture in m_Textures) {
	  if (texture.name == name)  return texture;
	}
	Debug.LogError("bike texture not found while searching for " + name);
	return null;
  }
  
  public EBikerBody BikerBody {
	get { return m_current_body; }
	set { 
	  // Skipping an equal value avoids reassigning the texture. Because the field starts at
	  // not_defined, the first other body assigned is always applied.
	  if (m_current_body == value) return;
	  
	  m_current_body = value;
	  m_BodyMaterial.mainTexture = m_BodyTextures[(int)m_current_body];
	}
  }
  public static EBikeAppearance FromCode(string pcode) {
	// Codes must match exactly, including case; an unknown code returns not_defined.
	for(int i=0; i < pcodes.Length; i++) {
	  if (pcode == pcodes[i]) return (EBikeAppearance)i;
	}
	return EBikeAppearance.not_defined;
  }
  
  public static string ToCode(EBikeAppearance appear)
  {
  	return pcodes[(int)appear];
  }
}
