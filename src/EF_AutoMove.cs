using UnityEngine;

public class EF_AutoMove : MonoBehaviour
{
    public int speed = 1;//速度
    public Vector3 dir = Vector3.up;//方向
    private void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Moves speed units per second along dir, in local space, whatever the frame rate.
        this.transform.Translate(dir * speed * Time.deltaTime);
    }
}
