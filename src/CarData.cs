/*
 * Plain row type filled from the car CSV by MyCsvReader.Deserialize in DataBase.
 */
using UnityEngine;

namespace PriroMex
{
    public class CarData 
    {
        public int CarId;
        public string name;
        public int unlock;
        public int count;
        public string item;
        public string color;
    }    
}
