/*
 * Lists the value kinds a validation can target: string, integer, double, image.
 */
using System;

namespace AlriRa.Teacher.Entity.Validate
{
    public enum ValidationType
    {
        String,
        Int,
        Double,
        Image
    }
}
