/*
 * Lists the language codes ES, EN and FR, plus a NULL member.
 */
using UnityEngine;

public enum Lang {
    ES,
    EN,
    FR,
    NULL
}
