/*
 * Marks a spot that ItemSpawner parents items to, and draws a cyan sphere with a short line along
 * its local up axis in the editor.
 */
using UnityEngine;

namespace Brisatix.Spawning
{
    public class SpawnPoint : MonoBehaviour
    {
        private void OnDrawGizmos()
        {
            // Kleine visuelle Markierung im Editor, damit SpawnPoints im Level leicht erkennbar sind
            Gizmos.color = Color.cyan;
            Gizmos.DrawWireSphere(transform.position, 0.1f);
            Gizmos.DrawLine(transform.position, transform.position + transform.up * 0.3f);
        }
    }

}
