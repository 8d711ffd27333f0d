/*
 * Declares an empty MonoBehaviour component named DBSaveController.
 */
using UnityEngine;

public class DBSaveController : MonoBehaviour {

}
