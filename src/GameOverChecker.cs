/*
 * Runs only on the master client and polls for a winner: thirty seconds after Start, and then
 * every five seconds until the game ends, it collects the players who still have units. When
 * exactly one remains and no tutorial object is active, it marks the game over and shows each
 * player's game over screen with the winner's name. Online this goes through an RPC to all clients
 * carrying the winner's photon view ID, which each client resolves back to a StratPlayer; offline
 * it is a direct call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameOverChecker : MonoBehaviour
{
    public ResourceControllerScriptableObject resourceController;
    private GameSettings gameSettings;
    private bool pcEnabled;
    private bool vrEnabled;
    private bool aiEnabled;
    public GameObject tutorial;
    private bool gameOver = false;
    const float waitTime = 5f;


    private Photon.Pun.PhotonView _photonView;
    /// <summary>
    /// Looks up the PhotonView on first use and caches it; if none is attached it logs an error and
    /// returns null.
    /// </summary>
    private Photon.Pun.PhotonView photonView
    {
        get
        {
            if (_photonView == null)
            {
                _photonView = GetComponent<Photon.Pun.PhotonView>();
                if (_photonView == null)
                {
                    UnityEngine.Debug.LogError("GameObject " + gameObject.name + " does not have a photonView attached to it", gameObject);
                }
            }
            return _photonView;
        }
    }

    public bool GameOver
    {
        get
        {
            return gameOver;
        }
    }

    void Start()
    {
        if (NetworkSync.IsMasterClient == false)
        {
            // Other clients return before scheduling GameOverTimer, so only the master client
            // decides when the game ends.
            this.enabled = false;
            return;
        }
        pcEnabled = (PlayerPrefs.GetInt("pcPlayerEnabled") == 1);
        vrEnabled = (PlayerPrefs.GetInt("vrPlayerEnabled") == 1);
        aiEnabled = (PlayerPrefs.GetInt("aiPlayerEnabled") == 1);

        Invoke("GameOverTimer", 30f);
        gameSettings = FindObjectOfType<GameSettings>();
    }

    [Photon.Pun.PunRPC]
    public void ShowGameOverScreensRPC(int winnerStratPlayerViewID)
    {
        Debug.Log("GameOverRPC " + this.gameObject.name,this.gameObject);
        StratPlayer winnerStratPlayer = Photon.Pun.PhotonView.Find(winnerStratPlayerViewID).GetComponent<StratPlayer>();
        ShowGameOverScreens(winnerStratPlayer);
    }

    void ShowGameOverScreens(StratPlayer winner)
    {
        int playerCount = resourceController.stratPlayerList.players.Count;
        for (int i = 0; i < playerCount; i++)
        {
            StratPlayer playerToShowOver = resourceController.stratPlayerList.players[i];
            // Players with no screen assigned are skipped; an assigned screen needs a
            // GameOverWinningPlayerLabel among its children.
            if (playerToShowOver.gameOverScreen != null)
            {
                playerToShowOver.gameOverScreen.SetActive(true);
                playerToShowOver.gameOverScreen.GetComponentInChildren<GameOverWinningPlayerLabel>().UpdateLabel(winner.Name);
            }
        }
    }

    void GameOverTimer()
    {
        if (resourceController == null)
        {
            return;
        }
        if (resourceController.stratPlayerList == null)
        {
            return;
        }
        if (resourceController.stratPlayerList.players == null)
        {
            return;
        }
        int count = resourceController.stratPlayerList.players.Count;
        List<StratPlayer> playersStillActive = new List<StratPlayer>();
        for (int i = 0; i < count; i++)
        {
            StratPlayer player = resourceController.stratPlayerList.players[i];
            if (player.units.Count > 0)
            {
                playersStillActive.Add(player);
            }

        }
        // While the tutorial object exists and is active no winner is declared, but the check
        // keeps rescheduling itself.
        if (tutorial == null || (tutorial != null && tutorial.activeSelf == false))
        {
            // No survivors, or two or more, leaves the game running; with players holding 3, 0 and
            // 0 units, the first one wins.
            if (playersStillActive.Count == 1)
            {
                gameOver = true;
                StratPlayer winner = playersStillActive[0];


                if (NetworkSync.PlayingOnline)
                {
                    if (winner != null && winner.photonView != null)
                    {
                        photonView.RPC("ShowGameOverScreensRPC", Photon.Pun.RpcTarget.All, winner.photonView.ViewID);
                    }
                }
                else
                {
                    ShowGameOverScreens(winner);
                }
            }
        }
        // Once a winner is set the loop stops; otherwise it checks again after waitTime seconds.
        if (gameOver == false)
        {
            Invoke("GameOverTimer", waitTime);
        }
    }
}
