[UnityEngine.AddComponentMenu("Crazy Cars/Cup Config")]
public class CupConfig : UnityEngine.MonoBehaviour 
{
    //*** Public ***//
    public RaceConfig[] m_Races;
    public int m_nPriceToUnlock; // Nb de car a gagner pour unlocker la suivante.
}
