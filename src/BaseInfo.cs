/*
 * Plain container for the global tuning values that DataBase reads from the baseinfo XML resource.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PriroMex
{    
    public class BaseInfo 
    {
        public float minRate;
        public float speedRate;
        public List<float> maxList;
    }
}
