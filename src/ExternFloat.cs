/*
 * Yields a float either fixed in the field or read by key from an ExternFloatData table, through
 * an implicit conversion.
 */
using UnityEngine;

[System.Serializable]
public class ExternFloat {
	[SerializeField] bool m_extern;
	[SerializeField] public bool m_fixedValueSet = false;
	[SerializeField] public float m_fixedValue;
	[SerializeField] ExternFloatData m_externData;
	[SerializeField] string m_externDataKey;


	public void setExternData(ExternFloatData efd) {
		m_externData = efd;
	}

	public static implicit operator float(ExternFloat a_source) {
		if (a_source.m_extern) {
			float tmpfloat = 0;
			if(a_source.m_externData != null && !string.IsNullOrEmpty(a_source.m_externDataKey) &&
				a_source.m_externData.Get(a_source.m_externDataKey, out tmpfloat)) {
				return tmpfloat;
			}
			// In extern mode a missing table, an empty key or an absent entry all give 0.
			return 0;
		}
		return a_source.m_fixedValue;
	}
}
