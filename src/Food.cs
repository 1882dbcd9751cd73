/*
 * Setting Active to true places the food at a random spot within 3–97% of the map on x and z and
 * 0–4 units high, gives it a random color from color_list, and shows it. Food flagged
 * isDestroyAfterEated keeps its current position when activated and is destroyed when deactivated,
 * while other food is only hidden.
 */
using UnityEngine;

public class Food : MonoBehaviour
{
    bool isActive = false;
    public int CountFood = 1;
    public bool isDestroyAfterEated = false;

    public bool Active
    {
        get
        {
            return isActive;
        }
        set
        {
            isActive = value;
            if (isActive)
            {
                if (!isDestroyAfterEated)
                {
                    transform.position = new Vector3(Random.Range(0.03f, 0.97f) * MainController.Instance.size_game_map, Random.Range(0f, 4f),
                  Random.Range(0.03f, 0.97f) * MainController.Instance.size_game_map);
                }
                // Reading .material gives this object its own material instance, so the color
                // change affects this piece only.
                GetComponent<MeshRenderer>().material.color =
                  MainController.Instance.color_list[Random.Range(0, MainController.Instance.color_list.Count)];
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
                if (isDestroyAfterEated)
                {
                    // The material instance made by .material is not destroyed with the object.
                    Destroy(GetComponent<MeshRenderer>().material);
                    Destroy(gameObject);
                }
            }
        }
    }
}
