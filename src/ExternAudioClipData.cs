/*
 * Holds a string-to-string table that Unity keeps as parallel key and value arrays, rebuilt into a
 * dictionary after each deserialization so lookups are fast.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExternAudioClipData : ScriptableObject, ISerializationCallbackReceiver {
	[SerializeField] string sceneid;
	Dictionary<string, string> m_dico;

	[SerializeField] string[] m_keys = new string[0];
	[SerializeField] string[] m_values = new string[0];
	[SerializeField] int selectedIndex = -1;

	public void OnBeforeSerialize() {
	}

	public void OnAfterDeserialize() {
		m_dico = null;
		// Arrays of different length leave m_dico null, so Get then builds an empty dictionary and
		// every lookup fails.
		if(m_keys.Length != m_values.Length) {
			Debug.LogError("Error with keys and values");
			return;
		}

		m_dico = new Dictionary<string, string>(m_keys.Length);
		for(int i = 0; i < m_keys.Length; i++) {
			// A repeated key keeps its first value.
			if(m_dico.ContainsKey(m_keys[i])) {
				Debug.LogError("Key \"" + m_keys[i] + "\" is present multiple times.");
			} else {
				m_dico.Add(m_keys[i], m_values[i]);
			}
		}
	}

	/// <summary>
	/// Set writes only the arrays, replacing a key's value or appending a new pair; Get reads the
	/// dictionary built from them.
	/// </summary>
	public void Set(string a_key, string a_value) {
		int index = System.Array.IndexOf(m_keys, a_key);
		if(index < 0) {
			index = m_keys.Length;
			System.Array.Resize(ref m_keys, m_keys.Length + 1);
			System.Array.Resize(ref m_values, m_values.Length + 1);
		}

		m_keys[index] = a_key;
		m_values[index] = a_value;
	}

	public bool Get(string a_key, out string a_value) {
		if(m_dico == null) {
			m_dico = new Dictionary<string, string>(m_keys.Length);
		}

		return m_dico.TryGetValue(a_key, out a_value);
	}

	public int keyCount {
		get {
			if(m_dico != null)
				return m_dico.Count;
			Debug.LogError("ExternAudioClipData " + sceneid + " no dico ready.");
			return 0;
		}
	}
}
