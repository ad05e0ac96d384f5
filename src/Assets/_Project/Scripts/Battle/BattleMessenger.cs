/*
 * Battle-specific message channel: AbstractMessenger keyed by BattleMessages, adding no members of
 * its own.
 */
using UnityEngine;

public class BattleMessenger : AbstractMessenger<BattleMessages>
{
}
