/*
 * Shows one structure body model at a time: the one whose BodySource matches the solar body held
 * in the observable body value. Awake hides every entry and then subscribes OnBodyChange to that
 * value's change event. OnBodyChange looks the body up by reference, activates the match and moves
 * the shared reflection probe under it. CreateAllBodyLayerModels refills structureBodies from
 * children, inactive ones included, so the lookups also see models that are still hidden.
 */
using UnityEngine;

public class SC_PlanetStructure: MonoBehaviour
{
    public SC_PlanetStructure_Body structureBody;
    public SC_PlanetStructure_Body[] structureBodies;

    public ReflectionProbe reflection;

    public Shader defaultShader;

    public SolarBodyValue body = new SolarBodyValue();

    void Awake()
    {
        ClearBody();
        body.change += OnBodyChange;
    }
    public void ClearBody()
    {
        body.v = null;

        foreach (var str in structureBodies)
            str.gameObject.SetActive(false);
        structureBody = null;

        // Returns the probe to this object's origin so it is not left parented under a body that
        // was just hidden.
        reflection.transform.SetParent(transform);
        reflection.transform.localPosition = Vector3.zero;
        reflection.gameObject.SetActive(false);
    }

    public void OnBodyChange()
    {
        if(body.v == null)
        {
            structureBody = null;
            return;
        }

        structureBody = GetStructureBody(body.v);

        if (structureBody != null)
        {
            structureBody.gameObject.SetActive(true);
            reflection.gameObject.SetActive(true);
            // Passing false keeps the probe's local values, and the next line centres it on the
            // body.
            reflection.transform.SetParent(structureBody.transform, false);
            reflection.transform.localPosition = Vector3.zero;
        }
    }

    public void CreateAllBodyLayerModels()
    {
        structureBodies = GetComponentsInChildren<SC_PlanetStructure_Body>(true);
        foreach (SC_PlanetStructure_Body s in structureBodies)
            s.CreateLayerModels();
    }

    public bool HasBody(SolarBody _body)
    {
        foreach (SC_PlanetStructure_Body s in structureBodies)
            if (s.BodySource == _body)
                return true;
        return false;
    }
    public bool HasBody(string _body)
    {
        // Both sides are lowered, so the name match ignores case.
        _body = _body.ToLower();
        foreach (SC_PlanetStructure_Body s in structureBodies)
            if (s.BodySource.name.ToLower() == _body)
                return true;
        return false;
    }

    public SC_PlanetStructure_Body GetStructureBody(SolarBody _body)
    {
        foreach (SC_PlanetStructure_Body s in structureBodies)
            if (s.BodySource == _body)
                return s;
        return null;
    }
}
