/*
 * Declares an empty class with no members.
 */
using UnityEngine;

namespace EvroVan.Auth
{
    public class Elvinex
    {
    }
}
