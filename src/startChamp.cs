/*
 * Checks on start whether the player already belongs to a championship league. For a negative
 * league number the object deactivates itself, but Start still goes on to attach the Fox score and
 * start handlers and request the championship score. A member reply activates the league object
 * whose id matches and hides this object. A non-member score reply sends a start request for the
 * next league.
 */
using UnityEngine;
using Sfs2X.Entities.Data;

public class startChamp : MonoBehaviour
{
    public GameObject panel;
    public GameObject Liga1, Liga2, Liga3;
    void Start()
    {
        // Deactivating does not end Start, so the subscriptions below still run for negative
        // leagues.
        if (Ligas.numLiga < 0)
        {
            gameObject.SetActive(false);
        }

        panel.SetActive(false);

        if (Fox.Instance != null)
        {
            Fox.Instance.OnGetScore += OnGetScore;
            Fox.Instance.OnStartChamp += OnStartChamp;
            Fox.GetScoreChamp(0);
        }

    }

    /// <summary>
    /// Detaches both handlers, but only while Fox.Instance exists.
    /// </summary>
    void OnDestroy()
    {
        if (Fox.Instance != null)
        {
            Fox.Instance.OnGetScore -= OnGetScore;
            Fox.Instance.OnStartChamp -= OnStartChamp;
        }
    }

    void OnStartChamp(SFSObject res)
    {
        // An id other than 1, 2 or 3 changes no league object but still hides this one.
        if (res.GetBool("isMember") == true)
        {
            if (res.GetInt("id") == 1)
            {
                Liga1.SetActive(true);
                Liga2.SetActive(false);
                Liga3.SetActive(false);
            }

            if (res.GetInt("id") == 2)
            {
                Liga2.SetActive(true);
                Liga1.SetActive(false);
                Liga3.SetActive(false);
            }

            if (res.GetInt("id") == 3)
            {
                Liga3.SetActive(true);
                Liga2.SetActive(false);
                Liga1.SetActive(false);
            }
            gameObject.SetActive(false);
        }
    }

    void OnGetScore(SFSObject res)
    {            
        if (res.GetBool("isMember") == true)
        {
            if (res.GetInt("id") == 1)
            {
                Liga1.SetActive(true);
                Liga2.SetActive(false);
                Liga3.SetActive(false);
            }

            if (res.GetInt("id") == 2)
            {
                Liga2.SetActive(true);
                Liga1.SetActive(false);
                Liga3.SetActive(false);
            }

            if (res.GetInt("id") == 3)
            {
                Liga3.SetActive(true);
                Liga2.SetActive(false);
                Liga1.SetActive(false);
            }
            gameObject.SetActive(false);
            return;
        }
        else
        {      
            // A non-member starts a championship in Ligas.nextLigaNum.
            MouseDown();
        }
    }

    void MouseDown()
    {
        Fox.StartChamp(Ligas.nextLigaNum);
    }

    void Update()
    {

    }
}
