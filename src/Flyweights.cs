/*
 * Pools instances of prefabs, keyed by prefab name, and holds each instance in either an idle list
 * or a busy list. On Start, the _Prepare coroutine registers the serialized templates and creates
 * each one's initial instances across several frames; then it runs the completed callback and sets
 * started. Acquire takes an idle instance, or makes a new one, moves it to the busy list and
 * activates it. Release and ReleaseAll reparent busy instances under this object, deactivate them
 * and return them to idle. The GameObject name is the only link from an instance to its template,
 * so pooled objects must keep their prefab's name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fly is a struct, so copies share the GameObject but not the field; Destroy on one copy nulls
/// only that copy's reference.
/// </summary>
public struct Fly : IEquatable<Fly>
{
    private GameObject _go;

    public Fly(Fly other)
    {
        _go = other._go;
    }
    public Fly(GameObject go)
    {
        _go = go;
    }
    public GameObject go
    {
        get { return _go; }
        set { _go = value; }
    }
    public void Destroy()
    {
        if (_go != null)
        {
            // Deactivating first hides the object at once, because GameObject.Destroy takes effect
            // only at the end of the frame.
            _go.SetActive(false);
            GameObject.Destroy(_go);
            _go = null;
        }
    }

    public bool Equals(Fly other)
    {
        // A Fly without a GameObject never counts as equal, not even to another empty Fly.
        if (_go == null) return false;
        return go.Equals(other.go);
    }
    public bool Equals(GameObject go)
    {
        if (_go == null) return false;
        // The parameter go shadows the property, so this compares the argument with this.go.
        return go.Equals(this.go);
    }

    public static implicit operator GameObject(Fly fly)
    {
        return fly.go;
    }
}

public class Flyweights : MonoBehaviour
{
    private bool _started = false;
    /// <summary>
    /// Starts as an empty action so _Prepare can invoke it without a check; the completed setter
    /// replaces it.
    /// </summary>
    Action _completed = () => { };

    private const int INITIAL_SIZE = 3;
    private const int DEFAULT_CAPA = 7;

    [Serializable]
    public class Template
    {
        public GameObject prefab;
        public int initialSize = INITIAL_SIZE;
        public int capacity = DEFAULT_CAPA;
    }

    [SerializeField]
    private List<Template> _templates = new List<Template>();
    /// <summary>
    /// Filled by _Prepare and AddTemplateTable; Acquire by name succeeds only for names found here.
    /// </summary>
    private Dictionary<string, Template> _templateTable = new Dictionary<string, Template>();

    /// <summary>
    /// _Prepare yields whenever loop % _ctorPerFrame is 0. With 3, it yields after instances 0, 3,
    /// 6 and so on; a value of 0 makes the modulo throw.
    /// </summary>
    public int _ctorPerFrame = 1;
    private Dictionary<string, List<Fly>> _idleObjects = new Dictionary<string, List<Fly>>();
    private Dictionary<string, List<Fly>> _busyObjects = new Dictionary<string, List<Fly>>();

    public bool started { get { return _started; } }

    public Action completed { set { _completed = value; } }

    public int TemplateCount
    {
        get
        {
            return _templates.Count;
        }
    }

    public Template GetTemplate(int index)
    {
        return _templates[index];
    }

    /// <summary>
    /// RemoveTemplate and AddTemplateAtHead change only _templates, not _templateTable or the
    /// pools.
    /// </summary>
    public void RemoveTemplate(int index)
    {
        _templates.RemoveAt(index);
    }

    public void AddTemplateAtHead()
    {
        _templates.Insert(0, new Template());
    }

    /// <summary>
    /// Registers a prefab first seen through Acquire(GameObject). initialSize is 0, so nothing is
    /// created in advance, and any idle entries already under that name are deactivated.
    /// </summary>
    void AddTemplateTable(GameObject prefab, int capacity = 0)
    {
        if (prefab == null) return;

        string prefabName = prefab.name;
        if (_templateTable.ContainsKey(prefabName))
        {
            return;
        }

        var template = new Template();
        template.prefab = prefab;
        template.initialSize = 0;
        template.capacity = capacity;

        _templates.Add(template);
        _templateTable.Add(prefabName, template);

        List<Fly> idleFlies = null;
        if (!_idleObjects.TryGetValue(prefabName, out idleFlies))
        {
            idleFlies = new List<Fly>();
            _idleObjects.Add(prefabName, idleFlies);
        }

        if (idleFlies == null)
        {
            Logger.LogError("[Flyweights]gameobject : " + gameObject.name);
        }
        foreach (var fly in idleFlies)
        {
            fly.go.SetActive(false);
        }
    }

    void OnDestroy()
    {
        // Template prefab references are dropped, and every idle and busy instance is destroyed
        // before the collections are cleared.
        foreach (var temp in _templates)
        {
            temp.prefab = null;
        }

        foreach (string key in _idleObjects.Keys)
        {
            foreach (var fly in _idleObjects[key])
            {
                fly.Destroy();
            }
            _idleObjects[key].Clear();
        }

        foreach (string key in _busyObjects.Keys)
        {
            foreach (var fly in _busyObjects[key])
            {
                fly.Destroy();
            }
            _busyObjects[key].Clear();
        }
        _templates.Clear();
        _idleObjects.Clear();
        _busyObjects.Clear();
    }

    /// <summary>
    /// Keys whose busy list is empty do not count as busy.
    /// </summary>
    public bool HasBusy()
    {
        if (_busyObjects != null && _busyObjects.Count > 0)
        {
            foreach (var flies in _busyObjects.Values)
            {
                if (flies != null && flies.Count > 0) return true;
            }
            return false;
        }
        else
        {
            return false; ;
        }
    }

    /// <summary>
    /// A prefab that is not yet registered is added on the spot, so pooling works without listing
    /// it as a template; a null prefab throws.
    /// </summary>
    public Fly Acquire(GameObject prefab)
    {
        if (!_templateTable.ContainsKey(prefab.name))
        {
            AddTemplateTable(prefab);
        }
        return Acquire(prefab.name);
    }

    /// <summary>
    /// An unknown name, or one with no idle list, returns default(Fly), whose go is null.
    /// </summary>
    public Fly Acquire(string prefabName)
    {
        if (!_templateTable.ContainsKey(prefabName))
        {
            Logger.LogError("[Flyweights]not found Fly that has prefab name - " + prefabName);
            return default(Fly);
        }

        List<Fly> idleFlies = null;
        var prefab = _templateTable[prefabName].prefab;
        if (_idleObjects.TryGetValue(prefabName, out idleFlies))
        {
            Fly fly;
            if (idleFlies.Count == 0)
            {
                fly = new Fly();
                fly.go = GameObject.Instantiate(prefab);
                // Renaming removes the "(Clone)" name Instantiate gives, so Release can later
                // match the instance to its prefab.
                fly.go.name = prefab.name;
                fly.go.transform.parent = transform;
            }
            else
            {
                // The oldest idle instance is taken from the front of the list.
                fly = idleFlies[0];
                idleFlies.RemoveAt(0);
            }

            _AddToBusyList(prefabName, fly);
            fly.go.SetActive(true);
            return fly;
        }

        Logger.LogError("[Flyweights]not found fly : " + prefabName + ", count : " + _idleObjects.Count);
        return default(Fly);
    }

    /// <summary>
    /// The busy list is created on first use, but only for a registered template; otherwise the
    /// instance is logged and not tracked.
    /// </summary>
    private void _AddToBusyList(string key, Fly fly)
    {
        List<Fly> flies = null;
        if (_busyObjects.TryGetValue(key, out flies))
        {
            if (flies == null)
            {
                flies = new List<Fly>();
                _busyObjects[key] = flies;
            }
            flies.Add(fly);
        }
        else if (_templateTable.ContainsKey(key))
        {
            flies = new List<Fly>();
            flies.Add(fly);
            _busyObjects.Add(key, flies);
        }
        else
        {
            Logger.LogError("[Flyweights]Unidentified Key - " + key);
        }
    }

    /// <summary>
    /// Only keys that have both an idle list and a template get their instances returned. Clearing
    /// _busyObjects drops every other busy instance from tracking while it stays active.
    /// </summary>
    public void ReleaseAll()
    {
        List<Fly> valueIdleObject = null;

        foreach (var item in _busyObjects)
        {
            valueIdleObject = null;
            if (_idleObjects.TryGetValue(item.Key, out valueIdleObject))
            {
                if (_templateTable.ContainsKey(item.Key))
                {
                    foreach (Fly fly in item.Value)
                    {
                        fly.go.transform.parent = transform;
                        fly.go.SetActive(false);
                        valueIdleObject.Add(fly);
                    }
                }
            }
        }
        _busyObjects.Clear();
    }

    public bool Release(Component co)
    {
        if (co == null) return false;

        return Release(co.gameObject);
    }

    /// <summary>
    /// The instance is matched to the first template whose prefab has the same name; a null go
    /// throws.
    /// </summary>
    public bool Release(GameObject go)
    {
        string goName = go.name;
        for (int i = 0; i < _templates.Count; ++i)
        {
            if (_templates[i].prefab != null && _templates[i].prefab.name == goName)
            {
                return _TransitIdleState(_templates[i].prefab.name, new Fly(go));
            }
        }

        Logger.LogError("[Flyweights]unable to find boxer type. : " + go.name);
        return false;
    }

    /// <summary>
    /// The instance is removed from the busy list before the idle-list and template checks, so if
    /// either check fails it ends up in neither list.
    /// </summary>
    private bool _TransitIdleState(string key, Fly fly)
    {
        List<Fly> busyFlies;
        if (!_busyObjects.TryGetValue(key, out busyFlies))
        {
            Logger.LogError("[Flyweights]not found busy object with key : " + key);
            return false;
        }

        if (busyFlies == null)
        {
            busyFlies = new List<Fly>();
            _busyObjects[key] = busyFlies;
        }

        bool isContain = false;
        for (int i = 0; i < busyFlies.Count; ++i)
        {
            // The implicit bool check on busyFlies[i].go skips GameObjects that have already been
            // destroyed.
            if (busyFlies[i].go && busyFlies[i].go.Equals(fly.go))
            {
                isContain = true;
                busyFlies.RemoveAt(i);
                break;
            }
        }

        if (!isContain)
        {
            string msg = string.Empty;
            if (fly.go != null)
            {
                msg = fly.go.name;
            }
            Logger.LogError("[Flyweight]not found busy objects : " + msg);
            return false;
        }

        List<Fly> idleFlies = null;
        if (!_idleObjects.TryGetValue(key, out idleFlies))
        {
            Logger.LogError("[Flyweight]not found idle object : " + key);
            return false;
        }

        if (!_templateTable.ContainsKey(key))
        {
            Logger.LogError("[Flyweight]not found template with key : " + key);
            return false;
        }

        fly.go.transform.parent = transform;
        fly.go.SetActive(false);
        idleFlies.Add(fly);

        return true;
    }

    /// <summary>
    /// Calling Prepare again reruns preparation, but each template only tops up to its initialSize.
    /// </summary>
    public void Prepare()
    {
        StartCoroutine(_Prepare());
    }

    #region Unity methods
    public virtual void Start()
    {
        Prepare();
    }
    #endregion Unity methods

    public int CountOf(string key)
    {
        List<Fly> idlers;
        if (_idleObjects.TryGetValue(key, out idlers))
        {
            return idlers.Count;
        }
        return 0;
    }

    IEnumerator _Prepare()
    {
        // Enumerates a copy because AddTemplateTable can add to _templates while the coroutine is
        // suspended at a yield.
        foreach (var template in new List<Template>(_templates))
        {
            if (template == null) continue;

            string prefabName = template.prefab.name;

            if (!_templateTable.ContainsKey(prefabName))
            {
                _templateTable.Add(prefabName, template);
            }

            List<Fly> idleFlies;
            if (!_idleObjects.TryGetValue(prefabName, out idleFlies))
            {
                idleFlies = new List<Fly>();
                _idleObjects.Add(prefabName, idleFlies);
            }

            // Only the shortfall is created: initialSize 3 with 1 idle gives 2 new instances, and
            // a negative value creates none.
            int initSize = template.initialSize - idleFlies.Count;

            Func<GameObject, GameObject> createFly = (tmp) => { return GameObject.Instantiate(template.prefab); };

            Vector3 hidden = new Vector3(100000, 0, 0);
            for (int loop = 0; loop < initSize; ++loop)
            {
                GameObject go = createFly(template.prefab);
                if (go == null)
                {
                    Logger.LogError("[Flyweights]go == null : " + prefabName);
                    continue;
                }

                // The instance is moved by the hidden offset so it is out of view while it is
                // still active.
                go.transform.position += hidden;
                // Strips the clone suffix so the name matches the prefab, for example
                // "Bullet(Clone)" becomes "Bullet".
                go.name = go.name.Substring(0, go.name.LastIndexOf("(Clone)"));
                go.transform.parent = transform;
                // Setting the parent keeps the world position, so this second shift leaves the
                // instance 200000 units along x from where it was created.
                go.transform.position += hidden;
                idleFlies.Add(new Fly(go));

                if (loop % _ctorPerFrame == 0)
                {
                    yield return null;
                }
            }
            yield return null;
            if (idleFlies == null)
            {
                Logger.LogError("[Flyweights]gameobject : " + gameObject.name);
            }
            // New instances stay active until this point; only then is every idle instance of the
            // template deactivated together.
            foreach (var fly in idleFlies)
            {
                fly.go.SetActive(false);
            }
            yield return null;
        }

        // The callback runs before _started is set, so started still reads false inside it.
        _completed();
        _started = true;
    }
}
