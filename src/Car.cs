/*
 * Reports a failed sub-level whenever the car's 2D trigger touches any other collider; Start and
 * Update do nothing.
 */
using UnityEngine;

namespace PriroMex
{
    public class Car : MonoBehaviour {
        void Start () {
		
	    }
	
	    void Update () {
		
	    }

        void OnTriggerEnter2D(Collider2D other)
        {
            Debug.Log("OnTriggerEnter2D");
            Neuron.SubLevelEnded(false);
        }
    }
}
