const { test, describe, before, after } = require('node:test');
const assert = require('node:assert');
const { execFileSync } = require('child_process');
const { promisify } = require('util');
const path = require('path');
const fs = require('fs');
const printer = require('../printer');

const NAME = 'MITSUBISHI CP70D Series(USB)';
const image = path.join(__dirname, 'image.png');
const call = (method, input = null) => promisify(printer[method])(input);

test('list contains the photo printer', async () => {
  assert.ok((await call('list')).includes(NAME));
});

test('info gives the printer queue', async () => {
  assert.strictEqual((await call('info')).Name, NAME);
});

describe('with the queue held', () => {
  before(() => execFileSync('cupsdisable', [NAME]));
  after(() => execFileSync('cupsenable', [NAME]));

  test('print gives back the document GUID', async () => {
    assert.match(await call('print', { filename: image, copies: 2 }), /^[0-9a-f]{8}-([0-9a-f]{4}-){3}[0-9a-f]{12}$/);
  });

  test('print draws the box at the fifth resolution', () => {
    const spool = '/var/spool/cups/';
    const file = fs.readdirSync(spool).filter((f) => f.startsWith('d')).sort().pop();
    // 1864 x 1228 pixels at 2400 dpi, the PPD's fifth resolution, fill 56 x 37 points at the top left
    assert.match(fs.readFileSync(spool + file, 'latin1'), /%%BoundingBox: 0 803 58 841/);
  });

  test('jobs and info show the printed job', async () => {
    const jobs = await call('jobs');
    assert.strictEqual(jobs.length, 1);
    assert.ok(jobs[0].Size > 0);
    assert.strictEqual(jobs[0].Status, 'None');
    const queue = await call('info');
    assert.strictEqual(queue.QueueStatus, 'Paused');
    assert.strictEqual(queue.NumberOfJobs, 1);
  });
});

test('print of a missing file names the file', async () => {
  await assert.rejects(call('print', { filename: 'missing.png', copies: 1 }), /missing\.png/);
});
