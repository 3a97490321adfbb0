using UnityEngine;

namespace Game
{
    public class Move : MonoBehaviour
    {
        [SerializeField] float speed;
        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
