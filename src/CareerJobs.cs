/*
 * Stores per-wave CareerData. SetUpEnemies takes the entry for the current wave and builds each
 * configured enemy with CarFactory, passing the car data found by ID, whether the mode is police
 * and the entry's IsScort flag. The created object is stored back on the entry.
 */
using UnityEngine;

public class CareerJobs : MonoBehaviour {

    public CareerData[] datas;

    public void SetUpEnemies()
    {
        CareerData data = datas[GameManager.Instance.CareerModeWaveIndex];
        CarFactory factory = CarFactory.GetCarFactory();
        

        for (int i = 0; i < data.Enemies.Length; i++)
        {
            // An entry with an empty ID is skipped and no car is built for it.
            if(string.IsNullOrEmpty(data.Enemies[i].ID)) { continue; }   

            // Array.Find returns null when no car data carries the ID.
            data.Enemies[i].Obj = factory.CreateEnemyCar(System.Array.Find<CareerEnemyCarData>(factory.EnemyCarDatas, p => p.ID == data.Enemies[i].ID), GameManager.Instance.careerGameMode == CareerGameMode.police, data.Enemies[i].IsScort);
        }
    }
}
