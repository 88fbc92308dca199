/*
 * A weighted random picker over keys of type T with integer weights. Only positive weights are
 * stored. _sum tracks their total through Reset and SetProbability, so PickRandom can draw a
 * number from 1 to _sum and walk the weights until it is used up. Write and Read convert to and
 * from a string-keyed dictionary, using a caller-supplied parser for keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 확률테이블
/// </summary>
/// <typeparam name="T"></typeparam>
public class Probabilities<T> {
    /// <summary>
    /// Total of the stored weights, which sets the range PickRandom draws from.
    /// </summary>
    private int _sum = 0;
    private Dictionary<T, int> _probabilities = new Dictionary<T, int>();

    /// <summary>
    /// Returns 0 for a key that is not stored.
    /// </summary>
    public int this[T type] { get { return _probabilities.SafeGetValue(type, 0); } }

    public void Reset(IEnumerable<Tuple<T, int>> src) {
        _sum = 0;
        _probabilities.Clear();
        if (src != null) {
            // Weights of zero or below are dropped and not counted in the sum.
            foreach (var data in src.WhereX(t => t.Item2 > 0)) {
                _sum += data.Item2;
                _probabilities.Set(data.Item1, data.Item2);
            }
        }
    }

    public void SetProbability(T type, int prob) {
        if (_probabilities.ContainsKey(type)) {
            // For an existing key, the old weight is swapped for the new one, and a weight of zero
            // or below removes the key. For example, a sum of 10 with this key at 4, set to 0,
            // becomes 6.
            this._sum = _sum - (this._probabilities[type]) + Math.Max(prob, 0);
            if (prob > 0) {
                this._probabilities[type] = prob;
            }
            else {
                this._probabilities.Remove(type);
            }
        }
        else {
            if (prob > 0) {
                this._sum += prob;
                this._probabilities.Add(type, prob);
            }
        }
    }

    /// <summary>
    /// Returns defaultValue when no weights are stored.
    /// </summary>
    public T PickRandom(T defaultValue = default(T)) {
        T result = defaultValue;
        if (_probabilities.Count > 0) {
            // Range(int, int) excludes its upper bound, so rand lies between 1 and _sum inclusive.
            int rand = UnityEngine.Random.Range(1, _sum + 1);
            foreach (var pair in _probabilities) {
                result = pair.Key;
                // Example with weights A 3 and B 7 in enumeration order: rand 5 leaves 2 after A
                // and -5 after B, so B is picked. Any rand from 1 to 3 picks A.
                if ((rand -= pair.Value) <= 0) {
                    break;
                }
            }
        }
        return result;
    }

    public Dictionary<string, object> Write() {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        foreach (var pair in _probabilities) {
            dict.Add(pair.Key.ToString(), pair.Value);
        }
        return dict;
    }

    public void Read(Dictionary<string, object> src, Func<string, T> func) {
        // Values go through Convert.ToInt32, so numbers parsed as long from JSON are accepted.
        Reset(src.Select(pair => new Tuple<T, int>(func(pair.Key), Convert.ToInt32(pair.Value))));
    }

    /// <summary>
    /// Clears the caller's dictionary and refills it with the stored weights.
    /// </summary>
    public void GetDatas(ref Dictionary<T, int> dict) {
        dict.Clear();
        foreach (var pair in _probabilities) {
            dict.Add(pair.Key, pair.Value);
        }
    }
}
