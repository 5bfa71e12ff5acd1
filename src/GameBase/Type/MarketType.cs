/*
 * Market kinds with explicit values.
 */
using System;
using UnityEngine;

namespace GameBase.Type
{
    /// <summary>
    /// 市场类型
    /// </summary>
    public enum MarketType {
        FOOD = 1,                
        TABLE = 2,      
        BOOK = 3,       
        ITEM = 4,     
        /// <summary>
        /// PROP is 100, set apart from the run of 1 to 4.
        /// </summary>
        PROP=100 
    };
}
