/*
 * Static Write, WriteLine, Read and ReadLine methods whose empty bodies discard any text passed in
 * and return nothing.
 */
using System;
using SampleClassLibrary;
using UnityEngine;

public static class Console
{
    public static void Write(string value)
    {
    }

    public static void WriteLine(string value)
    {
    }

    public static void Read()
    {
    
    }

    public static void ReadLine()
    {

    }          
}
