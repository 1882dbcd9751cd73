/*
 * Init keeps the camera above the player's head at height start_size, following every change in
 * the head's position, so it must run after the player snake exists.
 */
using UniRx;
using UnityEngine;

public class MainCamera : MonoBehaviour
{
    Camera camera;

    [SerializeField]
    float start_size = 60;

    public void Init()
    {
        camera = GetComponent<Camera>();

        MainController.Instance.player.snake.HeadTrans.ObserveEveryValueChanged(t => t.position).Subscribe(p =>
        {
            transform.position = new Vector3(p.x, start_size, p.z);
        }).AddTo(this);
    }

}
