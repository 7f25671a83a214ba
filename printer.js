// Node start: binds the methods of MitsubishiCPD70DW.Printer with edge-js and runs one from the command line
const edge = require('edge-js');
const path = require('path');

const bind = (methodName) => edge.func({
  assemblyFile: path.join(__dirname, 'src/bin/Debug/net48/MitsubishiCPD70DW.dll'),
  typeName: 'MitsubishiCPD70DW.Printer',
  methodName
});

module.exports = {
  list: bind('ListPrinters'),
  info: bind('Info'),
  jobs: bind('Jobs'),
  print: bind('Print')
};

if (require.main === module) {
  const [command, filename, copies] = process.argv.slice(2);
  const input = command === 'print' ? { filename, copies: Number(copies) } : null;
  module.exports[command](input, (error, result) => {
    if (error) {
      console.error(error.message);
      process.exit(1);
    }
    console.log(JSON.stringify(result, null, 2));
  });
}
