/*
 * Holds references to a dollar button, its lock sprite and dollar text.
 */
using UnityEngine;

public class LockDollar : MonoBehaviour {

  public UIButton m_Dollar;
  public PackedSprite m_Lock;
  public SpriteText m_spTextDollar;
}
