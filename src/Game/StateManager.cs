/*
 * Game-specific state manager; all behaviour comes from BaseStateManager.
 */
using UnityEngine;
using UnityEngine.UI;
using Base;
using Game;


namespace Game
{
    public class StateManager : BaseStateManager<StateManager>
    {

    }
}
