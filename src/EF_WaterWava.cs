using UnityEngine;

public class EF_WaterWava : MonoBehaviour
{
    public Texture[] m_textures;
    private Material m_material;
    private int m_index = 0;

    // Start is called before the first frame update
    void Start()
    {
        m_material = GetComponent<MeshRenderer>().material;
        InvokeRepeating("ChangeTexture", 0, 0.1f);
    }

    // Update is called once per frame
    void Update()
    {

    }

    void ChangeTexture()
    {
        m_material.mainTexture = m_textures[m_index];
        // Wraps to 0 after the last texture, so 10 textures loop once a second. Must not be empty.
        m_index = (1 + m_index) % m_textures.Length;
    }
}
