/*
 * A Unity component whose Start and Update bodies are both empty, so attaching it has no effect.
 */
using UnityEngine;
 public class CheckPermissions : MonoBehaviour
 {
     void Start()
     {
     }
     void Update()
 {
 }
 }
