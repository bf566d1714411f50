using System;
using System.Globalization;
using UnityEngine;

public class VectorStringSerializer
{
    // Serialize a Vector3 to a string representation.
    public static string SerializeVector3(Vector3 vector)
    {
        // Invariant culture keeps '.' as the decimal point, so commas only ever separate
        // components, e.g. (1.5,2,0) becomes "1.5,2,0".
        return FormattableString.Invariant($"{vector.x},{vector.y},{vector.z}");
    }

    // Deserialize a string representation into a Vector3.
    public static Vector3 DeserializeVector3(string vectorString)
    {
        string[] components = vectorString.Split(',');

        // Any count other than three, including an empty string, falls through to zero; a
        // malformed number still throws from float.Parse.
        if (components.Length == 3)
        {
            float x = float.Parse(components[0], CultureInfo.InvariantCulture);
            float y = float.Parse(components[1], CultureInfo.InvariantCulture);
            float z = float.Parse(components[2], CultureInfo.InvariantCulture);

            return new Vector3(x, y, z);
        }

        return Vector3.zero; // Return a default Vector3 if the deserialization fails.
    }
}
