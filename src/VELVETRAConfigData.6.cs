/*
 * Adds a nested enum to the partial config class that names three install kinds, numbered 0, 1 and
 * 2.
 */
using AdonisUI.Controls;
using AlriRex.Translations;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Text.Json;
using System.Windows;

namespace AlriRex
{
    public partial class VELVETRAConfigData
    {
        public enum RBRInstallType
        {
            VELVETRA = 0,
            RBRTM = 1,
            Other = 2
        }
    }
}
