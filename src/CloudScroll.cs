using UnityEngine;

public class CloudScroll : MonoBehaviour {

    /// <summary>
    /// Negative speed moves the cloud left at two units per second.
    /// </summary>
    private float mSpeed=-2;
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        //移动云，做出等比效果
        transform.Translate(Vector3.right* Time.deltaTime * mSpeed);

        // Wraps from -11 to 11, so a cloud crosses a 22-unit strip and loops forever.
        if (transform.position.x <= -11f)//左边界
        {
            transform.position = new Vector3(11, transform.position.y, transform.position.z);
        }
    }
}
