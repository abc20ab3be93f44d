using UnityEngine;

/// <summary>
/// Feeds the water shader its tint, tile counts, pan offset and animation frame.
/// </summary>
public class Background : MonoBehaviour
{
    public Color m_BlendColor = Color.white; //Set the blend color when drawing the water treatment
    public Vector2 m_WaterTileSize = new Vector2(128.0f, 96.0f); //Size of the water sheet tiles
    public float m_AnimTime = 1.0f; //Time for one frame to animate (in seconds)

    float m_fNumFrames = 1.0f; //Number of frames in the water animation (read from the shader)
    Vector2 m_vNumTiles = Vector2.one;

    public Vector2 m_PanSpeed = Vector2.zero;
    Vector2 m_vPanCurrent = Vector2.zero;

    #region Methods
    void Start()
    {
        // Materials without _WaterTex get none of these properties, and the per-frame methods make
        // the same check.
        if (!renderer.material.HasProperty("_WaterTex")) return; // not interact with sprites without proper shaders
        LevelManager.LevelData level = Singleton<LevelManager>.Instance.CurrentLevel;
        if (level != null)
        {
            // Disabling stops LateUpdate, so the water stays still, but the rest of Start still
            // runs.
            if (!level.HasWater)
                enabled = false;

            if (!string.IsNullOrEmpty(level.WaterBlend))
                m_BlendColor = Utils.ToColor(level.WaterBlend);
        }

        //Send the blend color to the material
        renderer.material.SetColor("_BlendColor", m_BlendColor);

        Texture texWater = null;

        // water texture size
        if (level != null && !string.IsNullOrEmpty(level.WaterTileSize))
            m_WaterTileSize = Utils.ToVector2(level.WaterTileSize);
        else if (m_WaterTileSize.x <= 0 || m_WaterTileSize.y <= 0)
        {
            //Calculate the dimensions of the water tiles
            texWater = renderer.material.GetTexture("_WaterTex"); //Get the water texture
            // Tile size is the sheet size divided by tiles per row or column. For example, a 512
            // wide sheet with 4 tiles gives 128.
            m_WaterTileSize = new Vector2(texWater.width / renderer.material.GetFloat("_WaterTilesX"),
                                          texWater.height / renderer.material.GetFloat("_WaterTilesY"));
        }

        //Count the number of water tiles on the mesh
        //Assuming the mesh is axis-aligned
        m_vNumTiles = new Vector2((renderer.bounds.extents.x * 2f) / m_WaterTileSize.x, (renderer.bounds.extents.y * 2f) / m_WaterTileSize.y);

        //Send this information to the shader
        renderer.material.SetFloat("_ObjNumTilesX", m_vNumTiles.x);
        renderer.material.SetFloat("_ObjNumTilesY", m_vNumTiles.y);


        //Best to normalize all the values to save on calculation time in the shader
        if (texWater == null)
            texWater = renderer.material.GetTexture("_WaterTex"); //Get the water texture

        //Inverted, so that the multiply happens in the shader and not the divide.
        renderer.material.SetFloat("_OneOverTexResX", 1f / texWater.width);
        renderer.material.SetFloat("_OneOverTexResY", 1f / texWater.height);
        renderer.material.SetFloat("_OneOverTileResX", 1f / (texWater.width / renderer.material.GetFloat("_WaterTilesX")));
        renderer.material.SetFloat("_OneOverTileResY", 1f / (texWater.height / renderer.material.GetFloat("_WaterTilesY")));


        // use level water pan
        if (level != null && !string.IsNullOrEmpty(level.WaterPan)) {
            m_PanSpeed = Utils.ToVector2(level.WaterPan);
            // Only the level value has its y sign flipped; the inspector value is used as is.
            m_PanSpeed.y = -m_PanSpeed.y;
        }

        // water pan dependant of tile size
        m_PanSpeed.x /= m_WaterTileSize.x;
        m_PanSpeed.y /= m_WaterTileSize.y;

        // water animation
        if (level != null && !string.IsNullOrEmpty(level.WaterAnimationSpeed)) {
            m_AnimTime = Utils.ToFloat(level.WaterAnimationSpeed);

            // A zero time would make the modulo in LateUpdate NaN.
            if (m_AnimTime <= 0.0f) m_AnimTime = 1.0f;
        }

        m_fNumFrames = renderer.material.GetFloat("_WaterFrames");
        //Sanity check:
        if (m_fNumFrames < 1) m_fNumFrames = 1;
    }

    void LateUpdate()
    {
        if (!renderer.material.HasProperty("_WaterTex")) return; // not interact with sprites without proper shaders
        UpdateWaterPan();

        renderer.material.SetFloat("_WaterPanX", m_vPanCurrent.x);
        renderer.material.SetFloat("_WaterPanY", m_vPanCurrent.y);

        //This is probably not the most elegant way to do this, but I have not found one that works yet.
        //The problem is that you can't send an int or float to the shader with a wrap mode of repeat... and there doesn't appear to be a mod operation
        //for floats in the shader, so I'm doing it like this, and it seems to work:
        renderer.material.SetFloat("_AnimFrame", Mathf.Floor((Time.time % m_AnimTime / m_AnimTime) * m_fNumFrames));
    }

    //Update the water pan
    void UpdateWaterPan()
    {
        if (!renderer.material.HasProperty("_WaterTex")) return; // not interact with sprites without proper shaders
        // The offset is computed from absolute time, not accumulated, so it never drifts. Negative
        // values wrap upward: -0.3 becomes 0.7.
        m_vPanCurrent = m_PanSpeed * Time.time;
        //Make sure we don't go over 1
        m_vPanCurrent.x = m_vPanCurrent.x < 0 ? 1 - (-m_vPanCurrent.x % 1) : m_vPanCurrent.x % 1;
        m_vPanCurrent.y = m_vPanCurrent.y < 0 ? 1 - (-m_vPanCurrent.y % 1) : m_vPanCurrent.y % 1;
    }
    #endregion
}
