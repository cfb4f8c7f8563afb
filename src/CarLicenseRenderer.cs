/*
 * Builds a car's license plate from shared reference models. The plate mesh is copied under _root.
 * The dash and one character model per character of the index string are also copied, placed by
 * the plate reference's children, and merged into one mesh drawn with a per-instance number
 * material. Callers set the index first and then call SetShaderValue, which fills both materials
 * and builds once. Destroy removes the built objects and the merged mesh, so Build can run again.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarLicenseRenderer : CarBaseRenderer
{
    /// <summary>
    /// Reference models and materials are static, so every instance shares one loaded copy.
    /// </summary>
    private static UnityEngine.GameObject _refLicense = null;
    private static UnityEngine.GameObject _refNum;

    private UnityEngine.Texture _plateTex;
    private UnityEngine.Texture _characterAtlas;
    private UnityEngine.Texture _plateNormal;
    private UnityEngine.Texture _characterAtlasNormal;

    private static UnityEngine.Material _refNumMat;
    private static UnityEngine.Material _refPlateMat;
    private UnityEngine.Material _numMat;
    private UnityEngine.Material _plateMat;

    private UnityEngine.Mesh _numMesh;
    private UnityEngine.Transform _plateTrans;
    private UnityEngine.Transform _numTrans;

    public const string LicensePlateFBX = "license.FBX";
    public const string LicenseNumFBX = "license_num.FBX";
    public const string LicensePlateMaterial = "license_plate.mat";
    public const string LicenseNumMaterial = "license_num.mat";

    /// <summary>
    /// Characters to show: each character c selects the reference child named "w_" plus c in lower
    /// case. An empty index builds only the dash.
    /// </summary>
    private string _licenseIdx = string.Empty;

    public CarLicenseRenderer(UnityEngine.GameObject obj)
        : base(obj)
    {
        // The shared assets are loaded only while _refLicense is null. The second constructor
        // overwrites the same statics, so default instances created after it reuse whatever that
        // call supplied.
        if (_refLicense == null)
        {
            _refLicense = AssetLoader.Load<UnityEngine.GameObject>("Vehicle", LicensePlateFBX);
            _refNum = AssetLoader.Load<UnityEngine.GameObject>("Vehicle", LicenseNumFBX);

            _refPlateMat = AssetLoader.Load<UnityEngine.Material>("Vehicle", LicensePlateMaterial);
            _refNumMat = AssetLoader.Load<UnityEngine.Material>("Vehicle", LicenseNumMaterial);
        }
        // Each instance works on its own material copies, so shader values set for one car leave
        // the shared reference materials and other cars unchanged.
        _numMat = new UnityEngine.Material(_refNumMat);
        _plateMat = new UnityEngine.Material(_refPlateMat);
    }

    public CarLicenseRenderer(UnityEngine.GameObject obj, UnityEngine.GameObject plateObj, UnityEngine.GameObject numObj, UnityEngine.Material plateMaterial, UnityEngine.Material numMaterial)
        : base(obj)
    {
        _refLicense = plateObj;
        _refNum = numObj;
        _refPlateMat = plateMaterial;
        _refNumMat = numMaterial;

        _numMat = new UnityEngine.Material(_refNumMat);
        _plateMat = new UnityEngine.Material(_refPlateMat);
    }

    /// <summary>
    /// Destroyed Transforms compare equal to null under Unity's equality, so after Destroy this
    /// turns false and Build can run again.
    /// </summary>
    public bool IsBuilt => _numTrans != null && _plateTrans != null;
    public UnityEngine.Material PlateMaterial => _plateMat;
    public UnityEngine.Material NumberMaterial => _numMat;

    //PUBLIC FUNCTIONS
    public void SetIndex(string value)
    {
        _licenseIdx = value;
    }

    public void SetTexture(string plate, string charAtlas)
    {
        _plateMat.SetTexture("_MainTex", _plateTex);
        _plateMat.SetTexture("_BumpMap", _plateNormal);
        _numMat.SetTexture("_MainTex", _characterAtlas);
        _numMat.SetTexture("_BumpMap", _characterAtlasNormal);
    }

    public void Build()
    {
        // Once both parts exist, later calls change nothing, including the ones made by
        // SetShaderValue. A new index therefore does not show until the parts are destroyed.
        if (IsBuilt) return;

        //1. create license plate
        _plateTrans = UnityEngine.Object.Instantiate(_refLicense.transform.Find("license_plate"), _root.transform);
        _plateTrans.name = "license_plate";

        // Drops the local pose copied from the reference, so the plate sits exactly on the root's
        // origin.
        _plateTrans.localRotation = UnityEngine.Quaternion.identity;
        _plateTrans.localPosition = UnityEngine.Vector3.zero;

        UnityEngine.MeshRenderer plate_MR = _plateTrans.GetComponent<UnityEngine.MeshRenderer>();
        SetRendererSettings(ref plate_MR);

        plate_MR.sharedMaterial = _plateMat;

        //2. create license num; from plate's child, the license transform
        UnityEngine.GameObject num = new UnityEngine.GameObject("license_id");
        // Container for the dash and the characters. Everything under it is merged by
        // CombineIdxMesh, so it starts empty to keep other meshes out of the merge.
        _numTrans = num.transform;
        _numTrans.parent = _root.transform;
        _numTrans.localPosition = UnityEngine.Vector3.zero;
        _numTrans.localRotation = UnityEngine.Quaternion.identity;
        _numTrans.localScale = UnityEngine.Vector3.one;

        UnityEngine.Transform dash = UnityEngine.Object.Instantiate(_refLicense.transform.Find("license_dash"), _numTrans);
        dash.name = "license_dash";

        string indexName = string.Empty;

        // Example: index "AB12" copies children "w_a", "w_b", "w_1" and "w_2". Character a goes to
        // the local position of the plate reference's child a + 1, so that reference needs at
        // least length + 1 children. A character with no matching child makes Find return null,
        // and the copy fails.
        for (int a = 0; a < _licenseIdx.Length; a++)
        {
            indexName = "w_" + _licenseIdx.Substring(a, 1).ToLower();

            UnityEngine.Transform objtrans = UnityEngine.Object.Instantiate(_refNum.transform.Find(indexName).transform, _numTrans);
            objtrans.localPosition = _refLicense.transform.GetChild(a + 1).localPosition;
            objtrans.localRotation = UnityEngine.Quaternion.identity;
            objtrans.name = "license_num" + a;
        }

        //license num setting
        _numTrans.GetChild(0).GetComponent<UnityEngine.Renderer>().sharedMaterial = _numMat;
        // Merges the dash and the characters into one mesh and deletes the separate pieces.
        CombineIdxMesh(_numTrans);
    }

    public void SetShaderValue(System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, ShaderValue>> mat)
    {
        // Both keys must exist, or the dictionary lookup throws before anything is built. Values
        // go into the materials first. The built renderers hold these same material objects, so
        // later calls still update the visible plate.
        SetShaderValue(ref _numMat, mat["license_num"]);
        SetShaderValue(ref _plateMat, mat["license_plate"]);

        Build();
    }

    public void Destroy()
    {
        // The merged mesh was made with new Mesh, which destroying GameObjects does not free, so
        // it is destroyed explicitly.
        if (_numMesh)
        {
            UnityEngine.Object.DestroyImmediate(_numMesh);
            _numMesh = null;
        }

        if (_plateTrans != null)
        {
            UnityEngine.Object.DestroyImmediate(_plateTrans.gameObject);
        }
        if (_numTrans != null)
        {
            UnityEngine.Object.DestroyImmediate(_numTrans.gameObject);
        }
    }

    //PRIVATE FUNCTIONS

    private void LoadDefaultReference()
    {
    }

    private void CombineIdxMesh(UnityEngine.Transform root)
    {
        // Collected before the merged object exists, so that object is not part of its own input.
        UnityEngine.MeshFilter[] filters = root.GetComponentsInChildren<UnityEngine.MeshFilter>();

        UnityEngine.CombineInstance[] combine = new UnityEngine.CombineInstance[filters.Length];
        for (int a = 0; a < filters.Length; a++)
        {
            combine[a].mesh = filters[a].sharedMesh;
            // Vertices are baked with each piece's world matrix. The new object starts at the
            // world origin, and assigning its parent keeps that world pose, so the merged mesh
            // lines up with where the pieces were.
            combine[a].transform = filters[a].transform.localToWorldMatrix;
            filters[a].gameObject.SetActive(false);
        }

        UnityEngine.GameObject num = new UnityEngine.GameObject("license_num_combine");
        num.transform.parent = root;

        UnityEngine.MeshFilter meshFilter = (UnityEngine.MeshFilter)num.AddComponent(typeof(UnityEngine.MeshFilter));
        _numMesh = meshFilter.sharedMesh = new UnityEngine.Mesh();
        _numMesh.name = _licenseIdx;
        _numMesh.CombineMeshes(combine);

        num.transform.gameObject.SetActive(true);

        UnityEngine.MeshRenderer numMR = (UnityEngine.MeshRenderer)num.AddComponent(typeof(UnityEngine.MeshRenderer));
        numMR.sharedMaterial = _numMat;
        numMR.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.BlendProbes;
        SetRendererSettings(ref numMR);

        // Destroy origin subMesh
        for (int a = 0; a < filters.Length; a++)
        {
            // The pieces were only deactivated above. They are removed now that their meshes live
            // in the merged mesh.
            UnityEngine.Object.DestroyImmediate(filters[a].gameObject);
        }
    }

    private void SetRendererSettings(ref UnityEngine.MeshRenderer renderer)
    {
        // Copies the root's layer, so the plate parts follow the same layer-based culling and
        // lighting as _root.
        renderer.gameObject.layer = _root.layer;
        renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        renderer.receiveShadows = true;
        renderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.BlendProbes;
        renderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.BlendProbes;
    }
}
