/*
 * Places item prefabs under a random subset of the scene's SpawnPoints. Spawn first removes the
 * previous batch, then shuffles a copy of the points and works out how many points to fill. It
 * places the quest item first, then each unique item in list order, then random pool items,
 * repeats allowed, until that count is reached. Every instance is recorded in spawnedInstances, so
 * a later Cleanup or Spawn destroys exactly what this spawner created.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Brisatix.Interaction;

namespace Brisatix.Spawning
{
    public class ItemSpawner : MonoBehaviour
    {
        [Header("Spawn Points")]
        [Tooltip("Alle SpawnPoints, die für dieses Spawner-Setup infrage kommen.")]
        [SerializeField] private List<SpawnPoint> spawnPoints = new();

        [Header("Quest-Item")]
        [Tooltip("Wird - falls gesetzt - garantiert genau einmal gespawnt.")]
        [SerializeField] private TakeableBase questItemPrefab;

        /// <summary>
        /// Each entry is placed at most once, after the quest item, and only while free slots
        /// remain.
        /// </summary>
        [SerializeField] private List<TakeableBase> uniqueItems = new();

        [Header("Zufalls-Items")]
        [Tooltip("Pool, aus dem für die restlichen belegten SpawnPoints zufällig gezogen wird (mit Wiederholung).")]
        [SerializeField] private List<TakeableBase> randomItemPrefabs = new();

        [Header("Konfiguration")]
        [Range(0f, 100f)]
        [Tooltip("Wie viel Prozent aller SpawnPoints mit einem Item versehen werden (inkl. Quest-Item, falls vorhanden).")]
        [SerializeField] private float spawnPercentage = 50f;

        [Tooltip("Maximale zufällige Rotation um die globale Y-Achse, in beide Richtungen (+/- Grad).")]
        [SerializeField] private float maxRandomYRotation = 15f;

        private readonly List<GameObject> spawnedInstances = new();

        public void Spawn()
        {
            // Clearing first means repeated Spawn calls replace items instead of piling them up.
            Cleanup();

            // Auto-Discovery: nur für bestehende Szenen, die SpawnPoints noch nicht selbst referenzieren
            if (spawnPoints == null || spawnPoints.Count == 0)
            {
                // Points found here are stored back into the field, so later calls skip the
                // search.
                spawnPoints = FindObjectsByType<SpawnPoint>().ToList();

                if (spawnPoints.Count == 0)
                {
                    Debug.LogWarning($"ItemSpawner auf '{name}': Keine SpawnPoints zugewiesen.", this);
                    return;
                }
            }

            // A copy is shuffled so the inspector order of the list stays unchanged.
            List<SpawnPoint> shuffled = new(spawnPoints);
            ShuffleInPlace(shuffled);

            // Example: 5 points at 50% gives RoundToInt(2.5), which rounds to even, so 2. With 2
            // unique items the lower bound is 3, so 3 points get an item. With 2 points and 3
            // unique items, Clamp returns its minimum of 4, and the outer Min cuts this back to 2.
            int totalToSpawn = Mathf.Min(
                Mathf.Clamp(
                    Mathf.RoundToInt(shuffled.Count * (spawnPercentage / 100f)),
                    1 + uniqueItems.Count,
                    shuffled.Count
                ),
                shuffled.Count
            );

            int index = 0;

            // 1) Quest-Item zuerst, garantiert genau einmal an einem zufälligen freien SpawnPoint
            if (questItemPrefab != null)
            {
                SpawnItemAt(shuffled[index], questItemPrefab);
                index++;
            }

            foreach(var uniqueItemPrefab in uniqueItems)
            {
                // Unique items that no longer fit are skipped, not placed later.
                if(index >= totalToSpawn)
                {
                    break;
                }

                SpawnItemAt(shuffled[index], uniqueItemPrefab);
                index++;
            }

            // An empty or null pool leaves the remaining slots empty.
            while(index < totalToSpawn && randomItemPrefabs != null && randomItemPrefabs.Count > 0)
            {
                // The integer Range excludes its maximum, so every pool index can be drawn.
                TakeableBase randomPrefab = randomItemPrefabs[Random.Range(0, randomItemPrefabs.Count)];
                SpawnItemAt(shuffled[index], randomPrefab);
                index++;
            }
        }

        private void SpawnItemAt(SpawnPoint spawnPoint, TakeableBase prefab)
        {
            if (spawnPoint == null || prefab == null) return;

            // The item is parented to the point, so it moves with the point and is destroyed with
            // it.
            TakeableBase instance = Instantiate(prefab, spawnPoint.transform);

            instance.transform.localPosition = instance.SpawnOffsetPosition;

            // The prefab's Euler offset is applied in the point's frame. Multiplying by the random
            // rotation on the left turns the result about world up, by -15 to +15 degrees with the
            // default value.
            Quaternion offsetRot = spawnPoint.transform.rotation * Quaternion.Euler(instance.SpawnOffsetRotationEuler);
            Quaternion randomYRot = Quaternion.AngleAxis(
                Random.Range(-maxRandomYRotation, maxRandomYRotation),
                Vector3.up
            );
            instance.transform.rotation = randomYRot * offsetRot;

            spawnedInstances.Add(instance.gameObject);
        }

        public void Cleanup()
        {
            for (int i = 0; i < spawnedInstances.Count; i++)
            {
                // Entries already destroyed elsewhere compare equal to null and are skipped.
                if (spawnedInstances[i] != null)
                {
                    DestroySafely(spawnedInstances[i]);
                }
            }

            spawnedInstances.Clear();
        }

        // Funktioniert sowohl im Play Mode als auch im Editor
        private static void DestroySafely(Object obj)
        {
            // Destroy is deferred to the end of the frame during play. Outside play mode only
            // DestroyImmediate is allowed.
            if (Application.isPlaying)
            {
                Destroy(obj);
            }
            else
            {
                DestroyImmediate(obj);
            }
        }

        // In-Place Fisher-Yates Shuffle
        private static void ShuffleInPlace<T>(IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                // The maximum is i + 1 because the integer Range excludes it; this lets j equal i,
                // so every order is equally likely.
                int j = Random.Range(0, i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }
        }
    }
}
