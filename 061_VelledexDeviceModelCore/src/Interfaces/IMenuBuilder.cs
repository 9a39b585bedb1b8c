using System.Collections.Generic;
using Velledex.DeviceModel.Core.Models;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceModel.Core.Interfaces
{
    /// <summary>
    /// Builds the collection of ITopLevelMenuItem by executing menu rules from the specifier
    /// with values from device Data Source
    /// </summary>
    public interface IMenuBuilder
    {
        /// <summary>
        /// Build the collection of <see cref="ITopLevelMenuItem">ITopLevelMenuItem</see>
        /// by executing menu rules from the <see cref="MenuBuilderSpecifier">specifier</see>
        /// with values from <see cref="IDeviceDataSource">Device Data Source</see>
        /// </summary>
        /// <param name="specifier">The specifier.</param>
        /// <param name="deviceTypeInfo">The Device Type information.</param>
        /// <param name="dataSource">The data source.</param>
        /// <returns>Collection of top level menu items</returns>
        List<ITopLevelMenuItem> Build(MenuBuilderSpecifier specifier, IDeviceTypeInfoProvider deviceTypeInfo, IDeviceDataSource dataSource);

        /// <summary>
        /// Build the collection of <see cref="ITopLevelMenuItem">ITopLevelMenuItem</see>
        /// by executing menu rules from the <see cref="CompareMenuBuilderSpecifier">specifier</see>
        /// with values from <see cref="IDeviceDataSource">Device Data Source</see>
        /// </summary>
        /// <param name="specifier">The specifier.</param>
        /// <param name="deviceTypeInfo">The Device Type information.</param>
        /// <param name="dataSource">The data source.</param>
        /// <returns>Collection of top level menu items</returns>
        List<ITopLevelMenuItem> Build(CompareMenuBuilderSpecifier specifier, IDeviceTypeInfoProvider deviceTypeInfo, IDeviceDataSource dataSource);
    }
}
