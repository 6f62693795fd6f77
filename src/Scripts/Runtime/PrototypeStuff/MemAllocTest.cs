using UnityEngine;

public class MemAllocTest : MonoBehaviour
{
    /// <summary>
    /// Assigning a float to an object field boxes it once, when the component is constructed.
    /// </summary>
    public object value = 0.5f;
    // Update is called once per frame
    void Update()
    {
    }

    void TestMethod(string name)
    {
    }
}
