using System;
using System.Collections.Generic;

/// <summary>
/// The server's USER_TURN message: the game's state (startGame, state, isIdiot) and the player's
/// actions with the turn's timer in milliseconds (timer, leftTimer), for the bottom panel.
/// </summary>
[Serializable]
public class UserTurnView
{
    public List<USER_ACTION> actions;
    public int timer;
    public int leftTimer;
    public bool isTarget;
    public bool canBackCard;
    public bool canTakeIdiotHelp;
    public bool startGame;
    public GAME_STATE state;
    public bool isIdiot;
}
