/*
 * Game-specific sound manager; all behaviour comes from BaseSoundManager.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class SoundManager : Base.BaseSoundManager<SoundManager>
    {

    }
}
