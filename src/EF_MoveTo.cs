using UnityEngine;
using DG.Tweening;

public class EF_MoveTo : MonoBehaviour
{
    public GameObject goal;
    public bool move = false;
    private Animator ani;
    private float Hor;
    private float Ver;
    void Awake()
    {
        ani = this.gameObject.GetComponentInChildren<Animator>();
    }
    void Update()
    {
        if (move)
        {
            // Needs a child Animator. The flight starts only while layer 0 is in coin_my or
            // coin_other.
            AnimatorStateInfo info = ani.GetCurrentAnimatorStateInfo(0);
            if (info.IsName("Base Layer.coin_my")||info.IsName("Base Layer.coin_other"))
            {
                // Set goal before move is true. The object destroys itself when the 0.5 s tween
                // ends; move is cleared so the flight starts once.
                transform.DOMove(goal.transform.position,0.5f).OnComplete(destroy);
                move = false;
            }
        }
    }
    
    
    void destroy()
    {
        Destroy(this.gameObject);
    }
}
