/*
 * Names four quadrants, Q1 to Q4, with NULL as a fifth member.
 */
using UnityEngine;

public enum Quadrant { 
    Q1,
    Q2,
    Q3,
    Q4,
    NULL
}
