/*
 * Field attribute, repeatable and inherited, that stores a function name and a button label given
 * to its constructor.
 */
using UnityEngine;
using System;

// ボタン属性用クラス
[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
public sealed class ButtonAttribute : PropertyAttribute {

    public string buttonFunction;
    public string buttonName;

    public ButtonAttribute(string _function, string _name) {
        buttonFunction = _function;
        buttonName = _name;
    }
}
