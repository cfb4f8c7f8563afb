/*
 * Serializable result of one stage: story state, record value, four checkpoint times, defeat data,
 * and the ghost car's path, version and timestamp.
 */
using UnityEngine;

[System.Serializable]
public class CarRecord
{
    public float[] Check_Point_Record = new float[4];

    public StoryStatusCode State;
    public float Record;
    public int Defeat_Count;
    public bool Defeat;
    public string Ghost_Car_Path;
    public string Ghost_Car_Ver;
    public int Ghost_Car_Timestamp;
}
