/*
 * Game-over screen whose behaviour comes entirely from UIRetryMenuBase.
 */
using UnityEngine;

public class UIGameOver : UIRetryMenuBase
{
}
